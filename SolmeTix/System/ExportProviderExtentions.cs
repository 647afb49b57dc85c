using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;

namespace System
{
  /// <summary>
  /// Provides extensions for <see cref="ExportProvider"/> which take a creation policy.
  /// </summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public static class ExportProviderExtentions
  {
    /// <summary>
    /// Used as the required metadata when the import places no constraint on metadata.
    /// </summary>
    private static readonly IEnumerable<KeyValuePair<string, Type>> _emptyMetadata =
      Enumerable.Empty<KeyValuePair<string, Type>>();

    /// <summary>
    /// A metadata view that this type can be assigned to needs no required keys, because the raw
    /// dictionary serves as the view.
    /// </summary>
    private static Type _defaultMetadataViewType = typeof(IDictionary<string, object>);

    /// <summary>
    /// Returns a single exported object of <see cref="T"/> and its creation policy.
    /// </summary>
    /// <typeparam name="T">The type of the exported object to get.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>Single instance of the exported object of <see cref="T"/> with default contract name.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static T GetExportedValue<T>(
      this ExportProvider container, CreationPolicy creationPolicy )
    {
      // The contract name comes from GetContractName, while the Type overload below supplies the
      // type identity used for matching.
      return GetExportedValue<T>( container, AttributedModelServices.GetContractName( typeof(T) ), creationPolicy );
    }

    /// <summary>
    /// Returns a single exported object of <see cref="T"/> and its creation policy.
    /// </summary>
    /// <typeparam name="T">The type of the exported object to get.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="contractName">The contract that names the object to get.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>Single instance of the exported object of <see cref="T"/> with specified contract name.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static T GetExportedValue<T>(
      this ExportProvider container, string contractName, CreationPolicy creationPolicy )
    {
      // The cast throws InvalidCastException if the value found is not a T.
      return (T)GetExportedValue( container, typeof(T), contractName, creationPolicy );
    }


    /// <summary>
    /// Returns a single exported object of type with default contract name.
    /// </summary>
    /// <param name="container">The export provider.</param>
    /// <param name="type">The type of exported object.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>Single instance of the exported object of <see cref="T"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static object GetExportedValue(
      this ExportProvider container, Type type, CreationPolicy creationPolicy )
    {
      Guard.Null( () => type );
      // This overload uses the type identity as the contract name, unlike the generic overloads,
      // which use GetContractName.
      return GetExportedValue( container, type, AttributedModelServices.GetTypeIdentity( type ), creationPolicy );
    }

    /// <summary>
    /// Returns a single exported object of the given type using the specified contract.
    /// </summary>
    /// <param name="container">The export provider.</param>
    /// <param name="type">The type of exported object.</param>
    /// <param name="contractName">The contract that names the object to get.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>Single instance of the exported object of <see cref="T"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static object GetExportedValue( 
      this ExportProvider container, Type type, string contractName, CreationPolicy creationPolicy )
    {
      Guard.Null( () => container );
      Guard.Null( () => type );
      Guard.Null( () => contractName );
      // ZeroOrOne means no match gives null instead of an exception. More than one match makes
      // GetExports throw ImportCardinalityMismatchException. The trailing arguments mark the
      // import as not recomposable and as a prerequisite.
      var exports = container.GetExports( new ContractBasedImportDefinition( contractName,
        AttributedModelServices.GetTypeIdentity( type ), _emptyMetadata,
        ImportCardinality.ZeroOrOne, false, true, creationPolicy ) );
      // Reading Value creates the exported object if it does not exist yet.
      return !exports.Any() ? null : exports.First().Value;
    }

    /// <summary>
    /// Gets all exported objects of <see cref="T"/> with compostion creation policy.
    /// </summary>
    /// <typeparam name="T">The type of the exported objects to get.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All instances of the exported object of <see cref="T"/> with default contract name.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<T> GetExportedValues<T>(
      this ExportProvider container, CreationPolicy creationPolicy )
    {
      // The contract name comes from GetContractName(typeof(T)).
      return GetExportedValues<T>( container, AttributedModelServices.GetContractName( typeof(T) ), creationPolicy );
    }

    /// <summary>
    /// Gets all exported objects of <see cref="T"/> assiciated with specified contract with compostion creation policy.
    /// </summary>
    /// <param name="container">The export provider.</param>
    /// <param name="type">The type of exported object.</param>
    /// <param name="contractName">The contract that names the object to get.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All instances of the exported object of <see cref="type"/> associated with <see cref="contractName"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<object> GetExportedValues(
      this ExportProvider container, Type type, string contractName, CreationPolicy creationPolicy )
    {
      Guard.Null( () => container );
      Guard.Null( () => contractName );
      // ZeroOrMore means no match gives an empty list, never null.
      var exports = container.GetExports( new ContractBasedImportDefinition( contractName,
        AttributedModelServices.GetTypeIdentity( type ), _emptyMetadata,
        ImportCardinality.ZeroOrMore, false, true, creationPolicy ) );
      // Values are read here, not on enumeration, so every matching part is created before this
      // method returns.
      var values = new List<object>();
      foreach ( var element in exports )
      {
        values.Add( element.Value );
      }

      return values;
    }

    /// <summary>
    /// Gets all exported objects of <see cref="T"/> assiciated with specified contract with compostion creation policy.
    /// </summary>
    /// <typeparam name="T">The type of the exported objects to get.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="contractName">The contract that names the objects to get.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All instances of the exported object of <see cref="T"/> associated with <see cref="contractName"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<T> GetExportedValues<T>(
      this ExportProvider container, string contractName, CreationPolicy creationPolicy )
    {
      // Select is lazy: the cast to T runs during enumeration, and a mismatch throws there rather
      // than here.
      return GetExportedValues( container, typeof(T), contractName, creationPolicy ).Select( ( x ) => (T)x );
    }

    /// <summary>
    /// Returns a collection of exports that match the constraint defined by a specified definition.
    /// </summary>
    /// <param name="container">The export provider.</param>
    /// <param name="type">The type of exported object.</param>
    /// <param name="contractName">The contract that defines the export.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All exports matching <see cref="contractName"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<Export> GetExports( 
      this ExportProvider container, Type type, string contractName, CreationPolicy creationPolicy )
    {
      Guard.Null( () => container );
      Guard.Null( () => contractName );
      // Returns the Export objects without reading Value, so no part is created until a caller
      // reads it.
      return container.GetExports( new ContractBasedImportDefinition( contractName,
        AttributedModelServices.GetTypeIdentity( type ), _emptyMetadata,
        ImportCardinality.ZeroOrMore, false, true, creationPolicy ) );
    }

    /// <summary>
    /// Returns a collection of lazy exports that are locators of <see cref="T"/> where the export does not provide metadata.
    /// </summary>
    /// <typeparam name="T">The type to construct the strongly typed <see cref="Lazy{T}"/> from.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="contractName">The contract that defines the export.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All exports of <see cref="T"/> matching <see cref="contractName"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<Lazy<T>> GetExports<T>( 
      this ExportProvider container, string contractName, CreationPolicy creationPolicy )
    {
      Guard.Null( () => container );
      Guard.Null( () => contractName );
      // Matching uses the type identity of T. The contract name is used exactly as given.
      var exports = GetExports( container, typeof(T), contractName, creationPolicy );
      var lazies = new List<Lazy<T>>();
      foreach ( var element in exports )
      {
        // Each Lazy reads the export's Value on first access. A value that is not a T fails then,
        // with CompositionContractMismatchException.
        lazies.Add( CreateStronglyTypedExport<T>( element ) );
      }

      return lazies;
    }

    /// <summary>
    /// Returns a collection of lazy exports that are locators of <see cref="T"/> with the export metadata that support <see cref="M"/> and <see cref="Export.Metadata"/>.
    /// </summary>
    /// <typeparam name="T">The type to construct the strongly typed <see cref="Lazy{T}"/> from.</typeparam>
    /// <typeparam name="M">The type to construct the metadata objects in a strongly typed <see cref="Lazy{T}"/> implementation from.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All lazy exports of <see cref="T"/> associated with default contract for this type and <see cref="Export.Metadata"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<Lazy<T, M>> GetExports<T, M>( 
      this ExportProvider container, CreationPolicy creationPolicy )
    {
      // The type identity of T is passed as the contract name.
      return GetExports<T, M>( container, AttributedModelServices.GetTypeIdentity( typeof(T) ), creationPolicy );
    }

    /// <summary>
    /// Returns a collection of lazy exports that are locators of <see cref="T"/> with the export metadata that support <see cref="M"/> and <see cref="Export.Metadata"/>.
    /// </summary>
    /// <typeparam name="T">The type to construct the strongly typed <see cref="Lazy{T}"/> from.</typeparam>
    /// <typeparam name="M">The type to construct the metadata objects in a strongly typed <see cref="Lazy{T}"/> implementation from.</typeparam>
    /// <param name="container">The export provider.</param>
    /// <param name="contractName">The contract that defines the export.</param>
    /// <param name="creationPolicy">Cration policy for the instance to return. Default policy is <see cref="CreationPolicy.Any"/></param>
    /// <returns>All lazy exports of <see cref="T"/> mathcing <see cref="contractName"/> and <see cref="Export.Metadata"/>.</returns>
    /// <exception cref="System.ComponentModel.Composition.CompositionException">A composition error occurs.</exception>
    public static IEnumerable<Lazy<T, M>> GetExports<T, M>(
      this ExportProvider container, string contractName, CreationPolicy creationPolicy )
    {
      Guard.Null( () => container );
      Guard.Null( () => contractName );
      // Required metadata comes from M. Exports missing a key that M needs are filtered out here,
      // so building their metadata view never fails.
      var exports = container.GetExports( new ContractBasedImportDefinition( contractName,
        AttributedModelServices.GetTypeIdentity( typeof(T) ), GetRequiredMetadata( typeof(M) ),
        ImportCardinality.ZeroOrMore, false, true, creationPolicy ) );
      var lazies = new List<Lazy<T, M>>();
      foreach ( var element in exports )
      {
        // The metadata view is built now, for every export. The value is not created until Value
        // is read.
        lazies.Add( CreateStronglyTypedExport<T, M>( element ) );
      }

      return lazies;
    }

    /// <summary>
    /// Calculates required metadata based on provided metadata view type.
    /// </summary>
    /// <param name="metadataViewType">Metadata view type.</param>
    /// <returns>Required metadata for the specified metadata view.</returns>
    private static IEnumerable<KeyValuePair<string, Type>> GetRequiredMetadata( System.Type metadataViewType )
    {
      if (metadataViewType == null)
      {
        // A null view type places no constraint on metadata.
        return Enumerable.Empty<KeyValuePair<string, Type>>();
      }

      if (metadataViewType.IsAssignableFrom( _defaultMetadataViewType ))
      {
        // Matches views such as object or IDictionary<string, object>, which accept any metadata.
        return Enumerable.Empty<KeyValuePair<string, Type>>();
      }

      if (IsDictionaryConstructorViewType( metadataViewType ))
      {
        // A view built from the raw dictionary checks keys itself, so none are required.
        return Enumerable.Empty<KeyValuePair<string, Type>>();
      }

      if (!metadataViewType.IsInterface)
      {
        // Only interface views are turned into required keys; class views require nothing.
        return Enumerable.Empty<KeyValuePair<string, Type>>();
      }

      // Every property without DefaultValueAttribute becomes a required key with that property's
      // name and type. Example: for a view with Name and Order, where Order has [DefaultValue(0)],
      // only Name is required.
      return
        ( from property in metadataViewType.GetAllProperties()
          where property.GetCustomAttribute<DefaultValueAttribute>( false ) == null
          select new KeyValuePair<string, Type>( property.Name, property.PropertyType ) ).ToList();
    }

    /// <summary>
    /// Gets all properties of the type plus all interfaces properties. This is useful to ensure that values of all the properties for the concrete type are filled in.
    /// </summary>
    /// <param name="type">The concrete type to reflect on.</param>
    /// <returns>All properties from this type plus all interfaces.</returns>
    private static IEnumerable<PropertyInfo> GetAllProperties( this Type type )
    {
      // GetProperties on an interface does not return properties inherited from its base
      // interfaces, so those interfaces are queried too. A property appears once for each
      // interface that declares it.
      var interfaces = type.GetInterfaces().Concat( new[] { type } );
      return interfaces.SelectMany( itf => itf.GetProperties() );
    }

    /// <summary>
    /// Indicates if the metadata view type has a constructor taking a metadata dictionary.
    /// </summary>
    /// <param name="metadataViewType">Metadata view type.</param>
    /// <returns><see langword="true"/> if such a constructor exists.</returns>
    private static bool IsDictionaryConstructorViewType( Type metadataViewType )
    {
      Guard.Null( () => metadataViewType );
      // Accepts any instance constructor, public or not, whose only parameter is
      // IDictionary<string, object>.
      var dictConstructor = metadataViewType.GetConstructor(
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
        Type.DefaultBinder, new[] { typeof(IDictionary<string, object>) }, new ParameterModifier[] { } );
      return dictConstructor != null;
    }

    #region Helpers

    private static Lazy<T, M> CreateStronglyTypedExport<T, M>( Export export )
    {
      // The Export itself is tested for IDisposable, not its value, so callers can dispose the
      // export through the returned Lazy.
      var disposableExport = export as IDisposable;
      return disposableExport != null ? 
        new DisposableLazy<T, M>( () => GetExportedValueFromLazy<T>( export ),
          AttributedModelServices.GetMetadataView<M>( export.Metadata ), disposableExport ) : 
        new Lazy<T, M>( () => GetExportedValueFromLazy<T>( export ),
          AttributedModelServices.GetMetadataView<M>( export.Metadata ), false );
    }

    private static Lazy<T> CreateStronglyTypedExport<T>( Export export )
    {
      var disposableExport = export as IDisposable;
      return disposableExport != null ? new DisposableLazy<T>( () => GetExportedValueFromLazy<T>( export ),
        disposableExport ) : new Lazy<T>( () => GetExportedValueFromLazy<T>( export ), false );
    }

    private static T GetExportedValueFromLazy<T>( Export export )
    {
      var value = export.Value;
      object result;
      // A cast succeeds for null, for an instance of T, or for an ExportedDelegate that can be
      // turned into a delegate of type T.
      if (!TryCast( typeof(T), value, out result ))
      {
        // The message names the export through its composition element, or through a wrapper of
        // its definition.
        throw new CompositionContractMismatchException( 
          StringExtentions.SetArguments( "Exported value {0} cannot be cast to {1}", ToElement( export ).DisplayName,
            typeof(T) ) );
      }

      return (T)result;
    }

    private static ICompositionElement ToElement( this Export export )
    {
      // Falls back to the export's definition when the export is not an element itself.
      return export as ICompositionElement ?? ToElementCore( export.Definition );
    }

    private static ICompositionElement ToElementCore( object value )
    {
      // Wraps any other object so that a display name is always available.
      return value as ICompositionElement ?? new CompositionElement( value );
    }

    /// <summary>
    /// Represents a serializable composition element.
    /// </summary>
    [Serializable]
    private class SerializableCompositionElement : ICompositionElement
    {
      private readonly string _displayName;
      private readonly ICompositionElement _origin;

      public SerializableCompositionElement( string displayName, ICompositionElement origin )
      {
        // A null origin is allowed. A non-null origin must be of a serializable type.
        Guard.If( ( origin != null && !origin.GetType().IsSerializable ), () => origin );
        // The display name is never null; a missing name becomes empty.
        _displayName = displayName ?? string.Empty;
        _origin = origin;
      }

      public static ICompositionElement FromICompositionElement( ICompositionElement element )
      {
        if (element == null)
        {
          return null;
        }

        // Copies the origin chain level by level, recursing until an origin is null.
        return new SerializableCompositionElement( element.DisplayName, 
          FromICompositionElement( element.Origin ) );
      }
      /// <summary>
      /// Returns human-readable description of this element.
      /// </summary>
      /// <returns>Human-readable description of this element.</returns>
      public override string ToString()
      {
        return DisplayName;
      }

      /// <summary>
      /// Gets the human-readable description of this element.
      /// </summary>
      /// <value>The human-readable description of this element.</value>
      public string DisplayName
      {
        get { return _displayName; }
      }

      /// <summary>
      /// Gets the composition element that is considered as the origin of 
      /// this element. Returns <see langword="null"/> if this element does not 
      /// have an origin or if the origin cannot be expressed as an element.
      /// </summary>
      /// <value>
      /// The composition element that is considered the origin of this
      /// element.
      /// </value>
      public ICompositionElement Origin
      {
        get { return _origin; }
      }
    }

    /// <summary>
    /// Represents an arbitrary <see cref="CompositionContainer"/> element that does not necessarily implement <see cref="ICompositionElement"/>.
    /// </summary>
    private class CompositionElement : SerializableCompositionElement
    {
      /// <summary>
      /// One origin shared by all wrapped objects, so their Origin is never null.
      /// </summary>
      private static readonly ICompositionElement UnknownOrigin =
        new SerializableCompositionElement( "Unknown origin", null );

      private readonly object _underlyingObject;

      /// <summary>
      /// The object must not be null, because ToString is called before anything else to get the
      /// display name.
      /// </summary>
      public CompositionElement( object underlyingObject )
        : base( underlyingObject.ToString(), UnknownOrigin )
      {
        _underlyingObject = underlyingObject;
      }

      public object UnderlyingObject
      {
        get { return _underlyingObject; }
      }
    }

    /// <summary>
    /// Attempts to cast an object to the specified type.
    /// </summary>
    /// <param name="contractType">The type to cast the object to.</param>
    /// <param name="value">The value to attempt to cast.</param>
    /// <param name="result">The resulting object.</param>
    /// <returns><see langword="true" /> if the cast was successful otherwise <see langword="false" />.</returns>
    private static bool TryCast( Type contractType, object value, out object result )
    {
      // Null counts as a successful cast, so a null export value reaches the caller as null.
      if (value == null)
      {
        result = null;
        return true;
      }

      if (contractType.IsInstanceOfType( value ))
      {
        result = value;
        return true;
      }

      // A delegate-typed contract can be met by an ExportedDelegate. A null from CreateDelegate
      // counts as a failed cast.
      if (typeof(Delegate).IsAssignableFrom( contractType ))
      {
        var exportedDelegate = value as ExportedDelegate;
        if (exportedDelegate != null)
        {
          result = exportedDelegate.CreateDelegate( contractType );
          return result != null;
        }
      }

      result = null;
      return false;
    }

    /// <summary>
    /// Represents a <see cref="Lazy{T}"/> implementation that supports <see cref="IDisposable"/>.
    /// </summary>
    /// <typeparam name="T">The type of exported object.</typeparam>
    private class DisposableLazy<T> : Lazy<T>, IDisposable
    {
      private IDisposable _disposable;

      /// <summary>
      /// Constructs the instance of <see cref="DisposableLazy{T}"/>
      /// </summary>
      /// <param name="valueFactory">The value factory.</param>
      /// <param name="disposable">The disposable instance.</param>
      public DisposableLazy( Func<T> valueFactory, IDisposable disposable )
        : base( valueFactory )
      {
        Guard.Null( () => disposable );
        // Dispose goes to this object, which is the Export, not the lazily created value.
        _disposable = disposable;
      }

      /// <summary>
      /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
      /// </summary>
      void IDisposable.Dispose()
      {
        // Reached only through IDisposable. Each call is passed on to the export.
        _disposable.Dispose();
      }
    }

    /// <summary>
    /// Represents a <see cref="Lazy{T}"/> implementation that supports <see cref="IDisposable"/> and metadata.
    /// </summary>
    /// <typeparam name="T">The type of exported object.</typeparam>
    /// <typeparam name="M">The type to construct the metadata objects in a strongly typed lazy implementation from.</typeparam>
    private sealed class DisposableLazy<T, M> : Lazy<T, M>, IDisposable
    {
      private IDisposable _disposable;

      /// <summary>
      /// Constructs the instance of <see cref="DisposableLazy{T}"/>
      /// </summary>
      /// <param name="valueFactory">The value factory.</param>
      /// <param name="metadataView">The metadata view.</param>
      /// <param name="disposable">The disposable instance.</param>
      public DisposableLazy( Func<T> valueFactory, M metadataView, IDisposable disposable )
        : base( valueFactory, metadataView )
      {
        Guard.Null( () => disposable );
        // Dispose goes to this object, which is the Export, not the lazily created value.
        _disposable = disposable;
      }

      /// <summary>
      /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
      /// </summary>
      void IDisposable.Dispose()
      {
        _disposable.Dispose();
      }
    }

    #endregion Helpers
  }
}
