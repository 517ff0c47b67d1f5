/*
 * A single shared instance is created in the static constructor; NeededFor returns false for every
 * policy, so the Patriot Act form stays optional.
 */
namespace PelvoFen.Domain.Calculator
{
	public class PatriotActRequirementValidator
	{
		private static PatriotActRequirementValidator _validator;

		public static readonly decimal MIN_VALUE_TO_REQUIRE_PATRIOT_ACT = 50000m;

		public static PatriotActRequirementValidator Instance(){
			return _validator;
		}

		static PatriotActRequirementValidator(){
			_validator = new PatriotActRequirementValidator ();
		}

		private bool DecreasingTermRequiresPatriotAct(IDecreasingTermPolicy policy, int clientAge){
			return false;
		}

		public bool NeededFor(QuickQuotePolicy policy){
			return false;
		}
	}
}
