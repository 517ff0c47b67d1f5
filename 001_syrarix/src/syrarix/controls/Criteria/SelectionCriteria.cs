using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using syrarix.controls;
using System.Json;

namespace SyraRix.Controls.Criteria
{
    /// <summary>
    /// Shows the dependent control while the count of checked options from the listed choices stays
    /// between min and max, both inclusive.
    /// </summary>
    public class SelectionCriteria : ICriteria
    {
        private int minSelected;
        private int maxSelected;
        private List<string> choices;
        private formbuilder.controls.IControl dependency;
        /// <summary>
        /// This is a running count built from check and uncheck events. It is not a recount, so it
        /// is only correct if every check is paired with its uncheck.
        /// </summary>
        private int numSelected;

        public SelectionCriteria(InputControl dependsOn, Dependency dependency, JsonValue criteria)
        {
            this.dependency = dependency;
            this.minSelected = criteria.Get("min", 1);
            this.maxSelected = criteria.Get("max", 100);
            // Options are separated by '|'. An empty "option" value produces a single empty-string
            // choice.
            string opts = criteria.Get("option", "");
            this.choices = opts.Split('|').ToList();
            dependsOn.DataEntered += this.OnEvent;
        }

        public void OnEvent(object sender, EventArgs e)
        {
            if (!(e is SelectionEventArgs))
            {
                return;
            }
            var selectionEvent = e.As<SelectionEventArgs>();
            var value = selectionEvent.Option;
            // Options outside the choices list leave the count and the visibility unchanged.
            if (choices.Contains(value))
            {
                var increment = selectionEvent.IsChecked ? 1 : -1;
                this.numSelected += increment;
                var visibleState = this.IsSatisfied() ? ViewStates.Visible : ViewStates.Gone;
                ((View)this.dependency).Visibility = visibleState;
            }
        }

        public bool IsSatisfied()
        {
            return !(this.numSelected < this.minSelected || this.numSelected > this.maxSelected);
        }
    }
}
