/*
 * Gives scripts a static handle to this component and looks up the serialized business wrapper
 * whose business has a given name.
 */
using System.Collections.Generic;
using UnityEngine;
using Tapitalist;

namespace OilEvent
{
    public class OilEventLocationBehaviour : MonoBehaviour
    {
        [SerializeField] private List<OilEventBusinessWrapper> bizWrappersList;

        public static OilEventLocationBehaviour instance { get; private set; }

        void Awake()
        {
            // An instance that wakes later replaces the earlier one.
            instance = this;
        }

        public OilEventBusinessWrapper GetBusinessWrapper(Business.Name bizName)
        {
            // Returns the first match in list order. With no match it logs an error and returns
            // null, so callers must check the result.
            foreach(OilEventBusinessWrapper wrapper in bizWrappersList)
            {
                if(wrapper.currentBusiness.name == bizName)
                {
                    return wrapper;
                }
            }

            Debug.LogError("No such business!");
            return null;
        }
    }
}
