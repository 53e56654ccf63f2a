using System;
using UnityEngine;

namespace Warzone.Helper
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Returns the first component, in GetComponents order, that implements T, or null if none
        /// does. T must be an interface, otherwise this throws.
        /// </summary>
        public static T GetComponentWithInterface<T>(this GameObject gameObject) where T : class
        {
            if(!typeof(T).IsInterface)
            {
                throw new Exception("GameObjectExtensions-GetComponentWithInterface: Given type-paramter: " + typeof(T) + " is not an interface!");
            }

            var components = gameObject.GetComponents<Component>();
            T returnValue = null;

            foreach (var comp in components)
            {
                returnValue = (comp as T);
                if (returnValue != null)
                {
                    return returnValue;
                }
            }
            return null;
        }

        static Triggerable2DColliderRelay _foundRelay;
        static GameObject _searchedObject;
        /// <summary>
        /// Only call this directly bofore the trigger/collision event passtes the information. Since we use it only to delete duplicate collisions, we shouldnt call it in other functions 
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public static Triggerable2DColliderRelay GetColliderRelay(this GameObject gameObject)
        {
            // The result is stored in statics for the last GameObject searched. A call on a
            // different GameObject searches again.
            if (_searchedObject != gameObject)
            {
                _foundRelay = gameObject.GetComponent<Triggerable2DColliderRelay>();
                _searchedObject = gameObject;
            }
            return _foundRelay;
        }
    }
}
