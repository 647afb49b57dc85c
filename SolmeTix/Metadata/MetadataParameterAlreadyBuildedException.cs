using System;

namespace SolmeTix.Metadata
{
    /// <summary>
    /// Параметр метаданных изменяется после того, как он был построен.
    /// </summary>
    public class MetadataParameterAlreadyBuildedException : InvalidOperationException
    {
    }
}
