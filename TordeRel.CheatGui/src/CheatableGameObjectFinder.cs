using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.CheatGui {
    /// <summary>
    /// Keeps tagged objects between requests so the costly reflection scan runs again only when an
    /// object's active state changes.
    /// </summary>
    internal class CheatableGameObjectFinder {
        /// <summary>
        /// Only an initial capacity; the collections grow beyond it.
        /// </summary>
        private const int EXPECTED_COLLECTIONSIZE = 1000;
        private Dictionary<GameObject, CheatableGameObjectSnapShot> _cheatableGameObjects;
        private HashSet<GameObject> _certainlyUnCheatableGameObjects;
        internal List<string> cheatableGameObjectTags;


        public CheatableGameObjectFinder(List<string> cheatableGameObjectTags) {
            _cheatableGameObjects =
                new Dictionary<GameObject, CheatableGameObjectSnapShot>(EXPECTED_COLLECTIONSIZE);
            _certainlyUnCheatableGameObjects = new HashSet<GameObject>();
            // Copies the list so later changes to the caller's list do not change which tags are
            // searched.
            this.cheatableGameObjectTags = new List<string>(cheatableGameObjectTags);
        }

        private void _AddCheatableGameObjectsWithTags() {
            _AddCheatableGameObjectsWithTags(cheatableGameObjectTags);
        }

        private void _AddCheatableGameObjectsWithTags(List<string> cheatableGameObjectTags) {
            // Loops over the field, not the parameter, so the argument passed in has no effect.
            foreach (string cheatableGameObjectTag in this.cheatableGameObjectTags)
                _AddCheatableGameObjectsWithTag(cheatableGameObjectTag);
        }

        private void _AddCheatableGameObjectsWithTag(string cheatableGameObjectTag) {
            // FindGameObjectsWithTag returns only active objects, so inactive ones are never newly
            // found, only rechecked once cached.
            foreach (GameObject gameObject in GameObject.FindGameObjectsWithTag(cheatableGameObjectTag))
                this.TryAddOrUpdateCheatableGameObject(gameObject);
        }

        // This method checks if a to-be-added game object is already part of our cheatable game objects
        //  or part of our certainly-not-cheatable game objects and updates them if neccessary.
        //
        //  At minimum, this method reduces the usage of TryConstruct methods heavily. (TryConstruct is rather heavy on the framework.)
        // 
        // TryAddOrUpdate does the following
        // Is gameObject already part of the cheatable game objects?
        //    y: has gameObject changed its active state since it was added?
        //       y: remove it and try to add it again.
        //       n: nothing to add.
        //    n: TryAddCheatableGameObject(gameObject)
        private void TryAddOrUpdateCheatableGameObject(GameObject gameObject) {
            if (_cheatableGameObjects.ContainsKey(gameObject))
                _UpdateCheatableGameObject(gameObject);
            else
                _TryAddCheatableGameObject(gameObject);
        }

        // Does the following
        // 
        // is gameObject (certainly not-Cheatable) part of the already known certaily-not-Cheatable game objects?
        //      y: nothing to do.
        //      n: is it a cheatable Game Object?
        //              y: cache it for our next request.
        //              n: is our game object active in our current hirarchy?
        //                  y: map it as definately non Cheatable.
        //                  n: if the game object is not active, we didnt clock its full state
        private void _TryAddCheatableGameObject(GameObject gameObject) {
            if (!_certainlyUnCheatableGameObjects.Contains(gameObject)) {
                var cheatableGameObject = CheatableGameObject.TryConstruct(gameObject);
                if (cheatableGameObject != null) {
                    _cheatableGameObjects.Add(gameObject,
                        new CheatableGameObjectSnapShot(cheatableGameObject));
                }
                else {
                    // An inactive object may have hidden members that pass once it is active, so
                    // it is not marked permanently uncheatable.
                    if (gameObject.activeInHierarchy)
                        _AddCertainlyNotCheatableGameObject(gameObject);
                }
            }
        }

        private void _AddCertainlyNotCheatableGameObject(GameObject gameObject) {
            // HashSet.Add already ignores duplicates; the Contains check changes nothing.
            if (!_certainlyUnCheatableGameObjects.Contains(gameObject))
                _certainlyUnCheatableGameObjects.Add(gameObject);
        }

        /// checks if our gameObjects has set from inactive to active or our active to inactive
        ///      y: remove it from our cheatable game objects and call _TryAddObjectToCheatable()
        ///      n: nothing to do
        private void _UpdateCheatableGameObject(GameObject gameObject) {
            if (_cheatableGameObjects.ContainsKey(gameObject)) {
                // Members are filtered by active state, so a flip means the cached member lists
                // may be wrong and the object is scanned again.
                if (_cheatableGameObjects[gameObject].ActivenessHasChanged(gameObject)) {
                    _cheatableGameObjects.Remove(gameObject);
                    // Removing first makes the recursive call go to the add path, so it cannot
                    // recurse a second time.
                    TryAddOrUpdateCheatableGameObject(gameObject);
                }
            }
        }


        /// <summary>
        /// Rechecks the cached objects and rescans tags on each call. Destroyed objects are
        /// dropped; untagged ones stay in the result.
        /// </summary>
        public List<CheatableGameObject> GetCheatableGameObjects() {
            // The tag search misses a cached object that went inactive, so the cache is rechecked
            // on its own.
            foreach (GameObject gameObject in new List<GameObject>(_cheatableGameObjects.Keys)) {
                if (gameObject == null)
                    _cheatableGameObjects.Remove(gameObject);
                else
                    _UpdateCheatableGameObject(gameObject);
            }
            _certainlyUnCheatableGameObjects.RemoveWhere(x => x == null);
            _AddCheatableGameObjectsWithTags();
            var result = new List<CheatableGameObject>(EXPECTED_COLLECTIONSIZE);
            foreach (KeyValuePair<GameObject, CheatableGameObjectSnapShot> cheatableGameObjectKeyValue in _cheatableGameObjects) {
                result.Add(cheatableGameObjectKeyValue.Value.cheatableGameObject);
            }

            return result;
        }

        // This class is used to remember a CheatableGameObject, know if and how its active-hirarchy state has changed.
        // This is helpfull to eliminate the need for renewed checks if a CheatableGameObject can be cheated.
        private class CheatableGameObjectSnapShot {
            public CheatableGameObject cheatableGameObject;
            private bool _gameObjectWasActiveInHirarchy;

            public CheatableGameObjectSnapShot(CheatableGameObject cheatableGameObject) {
                this.cheatableGameObject = cheatableGameObject;
                this._gameObjectWasActiveInHirarchy =
                    cheatableGameObject.gameObject.activeInHierarchy;
            }

            public bool ActivenessHasChanged(GameObject actualGameObject) {
                // True for both directions of change, active to inactive and inactive to active.
                return !(actualGameObject.activeInHierarchy == _gameObjectWasActiveInHirarchy);
            }
        }
    }
}
