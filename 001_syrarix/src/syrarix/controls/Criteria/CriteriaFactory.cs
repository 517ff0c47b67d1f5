using System;
using Android.Runtime;
using syrarix.controls;
using System.Collections.Generic;
using formbuilder.controls;
using System.Json;

namespace SyraRix.Controls.Criteria
{
    /// <summary>
    /// A singleton that maps a criteria "type" string to the criteria class that wires itself to
    /// the input control.
    /// </summary>
    public class CriteriaFactory
    {
        public static CriteriaFactory Instance { get; private set; }

        static CriteriaFactory()
        {
            Instance = new CriteriaFactory();
        }

        private Dictionary<string, Func<InputControl, syrarix.controls.Dependency, JsonValue, ICriteria>> criteriaMap = new Dictionary<string, Func<InputControl, syrarix.controls.Dependency, JsonValue, ICriteria>>
        {
            {
                "age", 
                (p, d, j) => new AgeCriteria(p, d, j)
            },
            {
                "selection",
                (p, d, j) => new SelectionCriteria(p, d, j)
            }
        };

        private CriteriaFactory()
        {
        }

        public ICriteria Create(InputControl inputControl, syrarix.controls.Dependency dependency, JsonValue jsonCriteria)
        {
            string type = jsonCriteria["type"];
            // The type is matched case-insensitively. A missing "type" or an unknown type throws
            // instead of returning null.
            return criteriaMap[type.ToLower()](inputControl, dependency, jsonCriteria);
        }
    }
}
