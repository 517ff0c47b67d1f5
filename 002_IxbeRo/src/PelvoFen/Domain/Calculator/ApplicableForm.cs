/*
 * Pairs a form with Selected and Required flags; required forms come preselected, optional ones
 * start unselected, and instances come only from the factory methods.
 */
namespace PelvoFen.Domain.Calculator
{
	public class ApplicableForm
	{
		private ApplicableForm ()
		{
		}

		public void SelectAndRequire(){
			this.Required = this.Selected = true;
		}

		public bool Required { get; set; }

		public bool Selected{ get; set;}

		public EApplicationForm Form{ get; set; }

		public static ApplicableForm GetRequiredForm(EApplicationForm form){
			var temp = new ApplicableForm { Form = form };
			temp.SelectAndRequire ();
			return temp;
		}

		public static ApplicableForm GetOptionalForm(EApplicationForm form){
			return new ApplicableForm { Form = form };
		}
	}
}
