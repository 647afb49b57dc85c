using SolmeTix.Actions;
using SolmeTix.Metadata;
using SolmeTix.Entities;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
   /// <summary>
   /// Represents a general class for 
   /// persistent models configurations
   /// </summary>
   public class PersistentModelConfig : Metadata<PersistentModelConfig>
   {
        /// <summary>
        /// Virtual so derived configurations can return their own model; by default the model wraps
        /// this configuration.
        /// </summary>
        public virtual IPersistentModel BuildPersistentModel()
        {
            return new DefaultPersistentModel(this);
        }
   }
}
