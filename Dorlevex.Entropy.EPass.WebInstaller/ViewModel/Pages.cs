/*
 * Wizard pages, listed in the order the Next command steps through them.
 */
namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    internal enum Pages
    {
        Start,
        SelectDestinationFolder, 
        SelectCertificate,
        DownloadProgress,
        Finish
    }
}
