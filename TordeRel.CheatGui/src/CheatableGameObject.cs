/*
 * Builds the cheat view of one GameObject by asking each attached component for a
 * CheatableComponent and keeping the non-null ones. It returns null when no component qualifies.
 * The finder uses that null to mark an active object as not cheatable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.CheatGui {
    internal class CheatableGameObject {
        public readonly GameObject gameObject;
        public readonly List<CheatableComponent> cheatableComponents;

        internal static CheatableGameObject TryConstruct(GameObject gameObject) {
            if (gameObject == null)
                throw new ArgumentNullException(typeof(CheatableGameObject).FullName
                                                + " needs a valid gameObject in its Constructor");
            List<CheatableComponent> cheatableComponents = new List<CheatableComponent>();
            foreach (Component component in gameObject.GetComponents(typeof(Component))) {
                // Entries that compare equal to null, as Unity reports for missing or destroyed
                // components, are skipped before any reflection.
                if (component == null)
                    continue;
                CheatableComponent cheatableComponent = CheatableComponent.TryConstruct(component, gameObject);
                if (cheatableComponent != null)
                    cheatableComponents.Add(cheatableComponent);
            }


            // An object whose components all returned null is not wrapped, so callers only ever
            // receive objects with at least one cheatable component.
            if (cheatableComponents.Count > 0)
                return new CheatableGameObject(gameObject, cheatableComponents);
            return null;
        }

        private CheatableGameObject(GameObject gameObject, List<CheatableComponent> cheatableComponents) {
            this.gameObject = gameObject;
            this.cheatableComponents = cheatableComponents;
        }
    }
}
