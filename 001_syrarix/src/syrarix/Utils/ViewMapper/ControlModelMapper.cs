/*
 * Holds a screen's control maps and refreshes them in bulk, in the order they were added. From the
 * model, each map gets its enabled state, then visibility, then value; toward the model, only
 * values are copied.
 */
using System.Collections.Generic;
using Android.Widget;
using Java.Util;

namespace SyraRix.Utils.ViewMapper
{
    class ControlModelMapper
    {
        readonly List<IControlMap> _maps = new List<IControlMap> ();

        public IEnumerable<IControlMap> Maps
        {
            // Returns a copy, so a later Add or Clear neither changes what the caller holds nor
            // disturbs an enumeration already in progress.
            get { return _maps.ToArray ();}
        }

        public void Clear()
        {
            _maps.Clear ();
        }

        public void Add(IControlMap map)
        {
            _maps.Add (map);
        }

        public void MapFromModelAll()
        {
            foreach (var map in _maps)
            {
                map.MapFromEnabled ();
                map.MapFromVisible ();
                map.MapFromValue ();
            }
        }

        public void MapFromModelExceptFocusedEditTextValues()
        {
            foreach (var map in _maps)
            {
                map.MapFromEnabled ();
                map.MapFromVisible ();
                // A focused EditText keeps its text, so a refresh while the user types does not
                // overwrite the input; every other view, and any unfocused EditText, still gets
                // the model value.
                if (!map.View.HasFocus || !(map.View is EditText))
                {
                    map.MapFromValue ();
                }
            }
        }

        public void MapToModelAll()
        {
            foreach (var map in _maps)
            {
                map.MapToValue ();
            }
        }
    }
}
