/*
 * Dropdown whose items come from the Relation list in Spanish. Each item shows the Spanish
 * description, or the code when that is empty, and carries the code as its value.
 */
using System;
using Android.Util;
using System.Collections.Generic;
using System.Json;
using Android.Content;
using IxbeRo.Domain;

namespace formbuilder.controls
{
	public class RelationDropdown : Dropdown
	{
		public RelationDropdown(Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}

		protected override List<DropdownItem> GetDropdownItems(JsonValue json)
		{
			var retVal = new List<DropdownItem>();

			foreach (var relation in Relation.GetListOfRelation(Relation.Language.Spanish))
			{
			    var description = relation.SpanishDescription;
				var code = relation.Code;
				// With a blank description the code serves as both the label and the value.
				description = description.IsNullOrEmpty() ? code : description;
				retVal.Add(new DropdownItem(description, code));
			}

			return retVal;
		}
    }
}
