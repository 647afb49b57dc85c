/*
 * Matches registered build parts against a requested result type and argument types, and returns
 * the matches as a chain. AddPart turns each part type or instance into a definition: the closed
 * form of whichever known factory or build-part base it derives from, plus a function that maps
 * requested types to a closed base type. GetBuildChain walks the result type, its base classes and
 * its sorted interfaces, and asks every unused definition for an instance. Per-type chains are
 * cached by argument types, and every AddPart clears those caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;


namespace SolmeTix.Utils
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export(typeof(IBuilder))]
  public class Builder : IBuilder
  {

    /// <summary>
    /// Registered definitions in registration order, which is the order each request checks them
    /// in.
    /// </summary>
    private List<BuilderPartDef> _parts = new List<BuilderPartDef>();
    /// <summary>
    /// Priority-ordered chains, stored under the same key as _resolvedChainDefs and filled only
    /// when a request had no null argument and skipped no definition.
    /// </summary>
    private ConcurrentDictionary<object, IEnumerable<IBuildPartOld>> _resolvedChains = new ConcurrentDictionary<object, IEnumerable<IBuildPartOld>>();
    /// <summary>
    /// Definitions behind each cached chain, so a cache hit is refused when any of them was already
    /// used earlier in the current request.
    /// </summary>
    private ConcurrentDictionary<object, List<BuilderPartDef>> _resolvedChainDefs = new ConcurrentDictionary<object, List<BuilderPartDef>>();

    #region IBuilder Members

    /// <summary>
    /// For a class Dog : Animal the types are Dog, Animal, Object, then the interfaces, while an
    /// interface request lists itself before its sorted interfaces. SolveDependencies then gives
    /// the final order of the combined list.
    /// </summary>
    public IEnumerable<IBuildPartOld> GetBuildChain(Type resultType, params object[] args)
    {
      Guard.Null(() => resultType);
      Guard.If(resultType.ContainsGenericParameters, () => resultType);

      List<Type> resultTypes = new List<Type>();
      if (!resultType.IsInterface)
      {
        for (Type type = resultType; type != null; type = type.BaseType)
          resultTypes.Add(type);
      }
      else
        resultTypes.Add(resultType);
      resultTypes.AddRange(resultType.GetSortedInterfaces());

      List<IBuildPartOld> allRes = new List<IBuildPartOld>();
      // Shared across all types of the request, so a part that matched Dog is not added again for
      // Animal or an interface.
      HashSet<BuilderPartDef> usedPartDefs = new HashSet<BuilderPartDef>();
      foreach (Type type in resultTypes)
        allRes.AddRange(GetBuildChainInternal(type, args, usedPartDefs));
      return allRes.SolveDependencies();
    }

    private IEnumerable<IBuildPartOld> GetBuildChainInternal(Type resultType, object[] args, HashSet<BuilderPartDef> alreadyUsedDefs)
    {
      List<IBuildPartOld> list = new List<IBuildPartOld>();
      // Slot 0 holds the requested type and the later slots hold the runtime types of args; a null
      // argument leaves its slot null, which a part's function fills with its declared type.
      Type[] argsTypes = new Type[args.Length + 1];
      argsTypes[0] = resultType;
      bool hasNullArgument = false;
      for (int i = 0; i < args.Length; i++)
      {
        argsTypes[i + 1] = args[i] == null ? null : args[i].GetType();
        if (argsTypes[i + 1] == null)
          hasNullArgument = true;
      }
      // For up to three arguments the key covers every slot; Dog with one string argument gives
      // Tuple.From(typeof(Dog), typeof(string)). A null argument disables the cache for this call.
      object cacheKey = 1;
      if (!hasNullArgument)
      {
        switch (argsTypes.Length)
        {
          case 1:
            cacheKey = argsTypes[0];
            break;
          case 2:
            cacheKey = Tuple.From(argsTypes[0], argsTypes[1]);
            break;
          case 3:
            cacheKey = Tuple.From(argsTypes[0], argsTypes[1], argsTypes[2]);
            break;
          case 4:
            cacheKey = Tuple.From(argsTypes[0], argsTypes[1], argsTypes[2], argsTypes[3]);
            break;
        }
        IEnumerable<IBuildPartOld> cachedChain;
        List<BuilderPartDef> cachedDefs;
        // A cached chain is used only when none of its parts are already used, and its parts are
        // then marked as used for later types in the same request.
        if (_resolvedChainDefs.TryGetValue(cacheKey, out cachedDefs) && !cachedDefs.Any(alreadyUsedDefs.Contains)
          && _resolvedChains.TryGetValue(cacheKey, out cachedChain))
        {
          alreadyUsedDefs.UnionWith(cachedDefs);
          return cachedChain;
        }
      }
      List<BuilderPartDef> matchedDefs = new List<BuilderPartDef>();
      // When an earlier type excluded some definitions, the chain found here is partial and is not
      // cached, because a later request without those exclusions needs the full set.
      bool skippedUsedDef = alreadyUsedDefs.Overlaps(_parts);
      foreach (BuilderPartDef partDef in _parts)
      {
        if (alreadyUsedDefs.Contains(partDef))
          continue;
        // Cloned because a definition's function rewrites the slots in place, which would change
        // the request seen by the next definition.
        IBuildPartOld partInstance = partDef.GetInstance(argsTypes.Clone() as Type[]);
        if (partInstance != null)
        {
          list.Add(partInstance);
          matchedDefs.Add(partDef);
          alreadyUsedDefs.Add(partDef);
        }
      }
      IOrderedEnumerable<IBuildPartOld> resolvedChain = list.OrderBy(x => x.Priority);
      if (!hasNullArgument && !skippedUsedDef)
      {
        _resolvedChainDefs[cacheKey] = matchedDefs;
        _resolvedChains.TryAdd(cacheKey, resolvedChain);
      }
      return resolvedChain;
    }

    /// <summary>
    /// A type part is created with Activator.CreateInstance on each uncached match. The caches are
    /// cleared because chains already stored would omit the new part.
    /// </summary>
    public void AddPart(Type partType)
    {
      Guard.Null(() => partType);

      Func<Type[], Type> buildPartType;
      Type definition = ResolveDefinition(partType, out buildPartType);
      _parts.Add(new BuilderPartTypeDef(definition, partType, buildPartType));
      _resolvedChains.Clear();
      _resolvedChainDefs.Clear();
    }

    /// <summary>
    /// Each match returns this same object, while its runtime type decides which requests it fits.
    /// </summary>
    public void AddPart(IBuildPartOld part)
    {
      Guard.Null(() => part);

      Func<Type[], Type> buildPartType;
      Type definition = ResolveDefinition(part.GetType(), out buildPartType);
      _parts.Add(new BuilderPartInstanceDef(definition, part, buildPartType));
      _resolvedChains.Clear();
      _resolvedChainDefs.Clear();
    }

    #endregion

    #region BuilderPartDef

    /// <summary>
    /// GetInstance returns null at the first failed step: map the request to a closed base, find
    /// the concrete part type for that base, then let the subclass supply the object.
    /// </summary>
    private abstract class BuilderPartDef
    {
      private readonly Type _definition;
      private readonly Func<Type[], Type> _buildPartType;

      #region Ctor

      public BuilderPartDef(Type definition, Func<Type[], Type> buildPartType)
      {
        _definition = definition;
        _buildPartType = buildPartType;
      }

      #endregion

      #region Instance

      public IBuildPartOld GetInstance(Type[] types)
      {
        Type type = _buildPartType(types);
        if (type == null)
          return null;
        Type resolvedType = ResolveType(_definition, ResolvingType, type);
        if (resolvedType == null)
          return null;
        return GetInstance(resolvedType);
      }

      protected abstract IBuildPartOld GetInstance(Type type);

      protected abstract Type ResolvingType
      {
        get;
      }

      #endregion
    }

    private class BuilderPartInstanceDef : BuilderPartDef
    {
      protected readonly IBuildPartOld _instance;

      public BuilderPartInstanceDef(Type definition, IBuildPartOld instance, Func<Type[], Type> buildPartType)
        : base(definition, buildPartType)
      {
        _instance = instance;
      }

      #region BuilderPartDef Members

      protected override IBuildPartOld GetInstance(Type type)
      {
        return _instance;
      }

      #region Overrides

      protected override Type ResolvingType
      {
        get { return _instance.GetType(); }
      }

      #endregion

      #endregion
    }

    private class BuilderPartTypeDef : BuilderPartDef
    {
      private readonly Type _resolvingType;

      public BuilderPartTypeDef(Type definition, Type resolvingType, Func<Type[], Type> buildPartType)
        : base(definition, buildPartType)
      {
        _resolvingType = resolvingType;
      }

      #region BuilderPartDef Members

      protected override IBuildPartOld GetInstance(Type type)
      {
        return (IBuildPartOld)Activator.CreateInstance(type);
      }

      #region Overrides

      protected override Type ResolvingType
      {
        get { return _resolvingType; }
      }

      #endregion

      #endregion
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Records, by parameter name, what each open parameter of definition stands for in the closed
    /// template. A closed argument must equal the template's, and a partly open one recurses, so
    /// BuildPart&lt;List&lt;T&gt;&gt; against BuildPart&lt;List&lt;int&gt;&gt; records T as int
    /// when each level passes Is. Returns false at the first mismatch.
    /// </summary>
    static bool TryResolveParams(Type definition, Type template, Dictionary<string, Type> resolved)
    {
      if (!template.Is(definition))
        return false;

      Type[] templateArgs = template.GetGenericArguments();
      Type[] definitionArgs = definition.GetGenericArguments();
      if (templateArgs.Length != definitionArgs.Length)
        return false;

      for (int i = 0; i < templateArgs.Length; i++)
      {
        if (definitionArgs[i].IsGenericParameter)
          resolved[definitionArgs[i].Name] = templateArgs[i];
        else if (!definitionArgs[i].ContainsGenericParameters)
        {
          if (definitionArgs[i] != templateArgs[i])
            return false;
        }
        else if (!TryResolveParams(definitionArgs[i], templateArgs[i], resolved))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Substitutes recorded types for open parameters by name, recursing into partly open
    /// arguments, so MyPart&lt;T&gt; with T as int gives MyPart&lt;int&gt;. A closed or non-generic
    /// type is returned unchanged, and a MakeGenericType rejection, such as a failed constraint,
    /// yields null.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    static Type TryMakeGenericType(Type definition, Dictionary<string, Type> parameters)
    {
      if (!definition.IsGenericType || !definition.ContainsGenericParameters)
        return definition;

      Type[] definitionArgs = definition.GetGenericArguments();
      Type[] newArgs = new Type[definitionArgs.Length];
      for (int i = 0; i < definitionArgs.Length; i++)
      {
        if (definitionArgs[i].IsGenericParameter)
          newArgs[i] = parameters[definitionArgs[i].Name];
        else if (!definitionArgs[i].ContainsGenericParameters)
          newArgs[i] = definitionArgs[i];
        else
        {
          newArgs[i] = TryMakeGenericType(definitionArgs[i], parameters);
          if (newArgs[i] == null)
            return null;
        }
      }

      try
      { return definition.GetGenericTypeDefinition().MakeGenericType(newArgs); }
      catch { return null; }
    }

    /// <summary>
    /// Binds parameters from the part's base against the requested base and applies them to the
    /// part's own type. The result is kept only if it still Is the requested base.
    /// </summary>
    static Type ResolveType(Type definition, Type resolvingType, Type builderPartType)
    {
      if (builderPartType == null)
        return null;

      Dictionary<string, Type> resolved = new Dictionary<string, Type>();
      if (!TryResolveParams(definition, builderPartType, resolved))
        return null;
      Type res = TryMakeGenericType(resolvingType, resolved);
      if (res == null || !res.Is(builderPartType))
        return null;
      return res;
    }

    #region BuildPart Resolving

    /// <summary>
    /// The function expects one slot per base argument, the result slot included, so a part on
    /// FactoryOld&lt;,&gt; fits only requests with one argument.
    /// </summary>
    static bool TryResolveDefinition(Type definition, Type resolvingType, out Type resultType, out Func<Type[], Type> buildPartType)
    {
      resultType = null;
      buildPartType = null;
      if (!resolvingType.Is(definition))
        return false;
      Type[] args = resolvingType.GetGenericArguments(definition);
      resultType = definition.MakeGenericType(args);
      // Slot 0, the requested result type, is never rewritten; only argument slots are fixed or
      // narrowed.
      buildPartType = types =>
        {
          if (types.Length != args.Length)
            return null;
          for (int i = 1; i < types.Length; i++)
          {
            if (types[i] == null)
            {
              if (args[i].ContainsGenericParameters)
                return null;
              types[i] = args[i];
              continue;
            }
            // An open parameter keeps the requested type; TryResolveParams binds it later.
            if (args[i].IsGenericParameter)
              continue;
            if (!types[i].Is(args[i]))
              return null;
            // A closed declared type replaces the requested one, so a string reaching a part
            // declared for object asks for the object form.
            if (!args[i].ContainsGenericParameters)
            {
              types[i] = args[i];
              continue;
            }
            // For a declared List<T>, the requested type's arguments for List<> are used, giving
            // List<int> for a requested List<int>.
            Type genType = args[i].GetGenericTypeDefinition();
            types[i] = genType.MakeGenericType(types[i].GetGenericArguments(genType));
          }
          return definition.MakeGenericType(types);
        };
      return true;
    }

    /// <summary>
    /// The first base that fits wins, so a part deriving from two of them is registered under the
    /// earlier one. An open generic part must fit one of them, or NotSupportedException is thrown.
    /// </summary>
    static Type ResolveDefinition(Type resolvingType, out Func<Type[], Type> buildPartType)
    {
      Type resultType;
      Func<Type[], Type> buildPartTypeLocal = null;
      if (TryResolveDefinition(typeof(FactoryOld<,>), resolvingType, out resultType, out buildPartType))
        return resultType;
      if (TryResolveDefinition(typeof(BuildPart<>), resolvingType, out resultType, out buildPartType))
        return resultType;
      if (TryResolveDefinition(typeof(FactoryOld<,,>), resolvingType, out resultType, out buildPartType))
        return resultType;
      if (TryResolveDefinition(typeof(BuildPart<,>), resolvingType, out resultType, out buildPartType))
        return resultType;
      if (TryResolveDefinition(typeof(FactoryOld<>), resolvingType, out resultType, out buildPartType))
        return resultType;
      if (TryResolveDefinition(typeof(FactoryOld<,,,>), resolvingType, out resultType, out buildPartType))
        return resultType;
      if (resolvingType.IsGenericTypeDefinition)
        throw new NotSupportedException();
      // A plain IBuildPartOld has no base to match on, so its function ignores the requested types
      // and names the part's own type every time.
      if (resolvingType.Is(typeof(IBuildPartOld)))
      {
        if (buildPartTypeLocal == null)
          buildPartTypeLocal = types => resolvingType;
        buildPartType = buildPartTypeLocal;
        return typeof(IBuildPartOld);
      }
      throw new NotSupportedException();
    }

    #endregion

    #endregion
  }
}
