using System.Collections.Generic;
using System.Json;

namespace PelvoFen.Domain.Applications
{
	/// <summary>
	/// Form application.
	/// </summary>
	public class FormApplication
	{
		/// <summary>
		/// The status of a form in the device's forms table, as the form provider keeps it; a
		/// pulled template is a new form, ready to be filled.
		/// </summary>
		public enum FormStatus
		{
			Pulled = 1,
			InProgress = 2
		}

		public const int STATUS_PULLED = (int)FormStatus.Pulled;
		public const int STATUS_IN_PROGRESS = (int)FormStatus.InProgress;
		public const int STATUS_COMPLETED = 3;
		public const int STATUS_PROCESSED = 4;
		public const int STATUS_PROSPECT = 6;
		public const int STATUS_PROSPECT_UPLOADED = 7;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name{ get; set;}

		/// <summary>
		/// Gets or sets the number.
		/// </summary>
		/// <value>The number.</value>
		public string Number{ get; set;}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description{ get; set;}

		/// <summary>
		/// Gets or sets the json.
		/// </summary>
		/// <value>The json.</value>
		public string Json{ get; set;}

		/// <summary>
		/// Froms the specified json.
		/// </summary>
		/// <returns>The form applications from the specified json.</returns>
		/// <param name="json">Json.</param>
		public static List<FormApplication> From(string json)
		{
			List<FormApplication> forms = new List<FormApplication> ();
			// Expects a JSON array of objects. An empty array yields an empty list.
			JsonValue formsArray = JsonValue.Parse (json);
			for (int i = 0; i < formsArray.Count; i++) {
				// Every element must carry all four keys, Name, Number, Description and Json, each
				// holding a string value.
				forms.Add( new FormApplication { 
					Name = (string)formsArray[i]["Name"],
					Number = (string)formsArray[i]["Number"] ,
					Description = (string)formsArray[i]["Description"],
					Json = (string)formsArray[i]["Json"] 
				});
			}
			return forms;
		}
	}
}
