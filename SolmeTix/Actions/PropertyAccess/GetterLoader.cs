/*
 * Defers the get-property action lookup until the first read. The first GetValue fetches the
 * action, replaces itself with that action's GetValueCore, and forwards the call, so later reads
 * skip the lookup.
 */
using System;
using System.ComponentModel.Composition;

namespace SolmeTix.Actions.PropertyAccess {
    class GetterLoader<TYPE, PROPERTY> {
        private String propertyName;
        public Func<TYPE, PROPERTY> GetValue;

        public GetterLoader(string propertyName, IActionManager actionManager) {
            this.propertyName = propertyName;
            this.GetValue = (owner) => {
                var getPropertyAction =
                    actionManager.GetAction<IGetPropertyAction<TYPE, PROPERTY>>(propertyName);

                this.GetValue = getPropertyAction.GetValueCore;
                return this.GetValue(owner);
            };
        }
    }
}
