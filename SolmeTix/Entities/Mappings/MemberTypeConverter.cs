/*
 * Adapts two typed delegates to the untyped IMemberTypeConverter. Saving turns an entity's
 * PROPERTY value into DATA for storage, loading turns stored DATA back into PROPERTY, and
 * StorageType reports DATA. Both delegates are checked with Guard.Null at construction.
 */
#region Using Directives

using System;
using SolmeTix.Entities;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Entities.Mappings {
	public class MemberTypeConverter<ENTITY,PROPERTY,DATA> : IMemberTypeConverter {
		private readonly Func<ENTITY, PROPERTY, DATA> _convertWhenSave;

		private readonly Func<ENTITY, DATA, PROPERTY> _convertWhenLoad;

		public MemberTypeConverter(Func<ENTITY, PROPERTY, DATA> convertWhenSave, Func<ENTITY, DATA, PROPERTY> convertWhenLoad) {
			Guard.Null(() => convertWhenSave);
			Guard.Null(() => convertWhenLoad);
			_convertWhenSave = convertWhenSave;
			_convertWhenLoad = convertWhenLoad;
		}

		#region IMemberTypeConverter Members

		object IMemberTypeConverter.ConvertWhenLoad(object entity, object loadedValue) {
			// The casts throw if the arguments are not ENTITY and DATA; a null loaded value
			// unboxes only when DATA is a reference or nullable type.
			return _convertWhenLoad((ENTITY) entity, (DATA) loadedValue);
		}

		object IMemberTypeConverter.ConvertWhenSave(object entity, object savingValue) {
			return _convertWhenSave((ENTITY) entity, (PROPERTY) savingValue);
		}

		Type IMemberTypeConverter.StorageType {
			get { return typeof(DATA); }
		}

		#endregion
	}
}
