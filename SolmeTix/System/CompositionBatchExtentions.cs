using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using SolmeTix.Utils;

namespace System
{
  /// <summary>
  /// Provides strongly typed extensions for CompositionBatch
  /// </summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public static class CompositionBatchExtentions
  {
    /// <summary>
    /// Creates an export for the instance of <see cref="T"/> with default contract name.
    /// </summary>
    /// <typeparam name="T">The type of the export.</typeparam>
    /// <param name="batch">Instance of batch</param>
    /// <param name="instance">The instance of the export.</param>
    /// <returns><see cref="ComposablePart"/> representing created part.</returns>
    public static ComposablePart AddExport<T>(
      this CompositionBatch batch, T instance )
    {
      // Uses the type identity of T as the contract name.
      return AddExport( batch, instance, AttributedModelServices.GetTypeIdentity( typeof(T) ) );
    }

    /// <summary>
    /// Creates an export for the instance of <see cref="T"/> with specified contract name.
    /// </summary>
    /// <typeparam name="T">The type of the export.</typeparam>
    /// <param name="batch">Instance of batch</param>
    /// <param name="instance">The instance of the export.</param>
    /// <param name="contractName">Export contract name</param>
    /// <returns><see cref="ComposablePart"/> representing created part.</returns>
    public static ComposablePart AddExport<T>(
      this CompositionBatch batch, T instance, string contractName )
    {
      Guard.Null( () => contractName );
      var exportTypeIdentity = AttributedModelServices.GetTypeIdentity( typeof( T ) );
      var metadata = new Dictionary<string, object>();
      // MEF compares this metadata key with the import's required type identity. Without it, typed
      // imports of T do not match the export.
      metadata.Add( "ExportTypeIdentity", exportTypeIdentity );
      // The lambda captures the instance, so every request for this export returns that same
      // object.
      return batch.AddExport( new Export( contractName, metadata, () => instance ) );
    }
  }
}
