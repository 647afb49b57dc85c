namespace SolmeTix
{
    public static class AssemblyInfo
    {
        public const string AssemblyVersion = "0.10.2";
        public const string PublicKeyToken = "228200db21cf857b";
        public const string Culture = "neutral";
        public const string CompanyName = "DRAROZO LTD";
        public const string Copyright = "Copyright © DRAROZO LTD 2011";
        public const string Product = "SolmeTix";
        public const string Trademark = "SolmeTix";
    }
}
