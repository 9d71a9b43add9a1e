/*
 * Builds combat text markers keyed by the lower-cased context id and the number, or by the
 * reference text when id is 0. For example, contextId Boss1 with __C(5, "Hit!") gives
 * L^boss1.5^C@@Hit!.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

namespace Elrizo.Localization {
    public class LocalizationFunctionsCombat : LocalizationFunctionsBase {

        private string contextId;

        public LocalizationFunctionsCombat(string contextId) {
            this.contextId = contextId.ToLower();
        }

        protected override string GetContextId() {
            return contextId;
        }
        //COMBAT
        public string __C(int id, string referenceString) {
            return LocalizeGeneric(id, referenceString, "C");
        }
    }
}
