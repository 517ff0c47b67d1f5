using System.Collections.Generic;
using System.Linq;

namespace IxbeRo.Domain {
	public class Relation {
		public string Code {
			get; set;
		}

		public string Description {
			get; set;
		}

		public string SpanishDescription {
			get; set;
		}

		/// <summary>
		/// Private, so the fixed list below holds the only instances.
		/// </summary>
		Relation(string code, string description, string spanishDescription) {
			Code = code;
			Description = description;
			SpanishDescription = spanishDescription;
		}

		/// <summary>
		/// Unknown codes, or codes whose text is empty, return the code upper-cased so the caller
		/// always gets something to show. A null code throws.
		/// </summary>
		public static string GetDescription (string code, Language language = Language.Spanish) {
			var result = string.Empty;
			var relationTypes = GetListOfRelation (Language.Spanish);
			// Matching is case-insensitive only on the input side; the stored codes are already
			// upper-case.
			var relation = relationTypes.Where (r => r.Code == code.ToUpper ()).FirstOrDefault ();

			if (relation != null) {
				if (language == Language.English) {
					result = relation.Description;
				} else {
					result = relation.SpanishDescription;
				}
			}

			return string.IsNullOrEmpty (result) ? code.ToUpper () : result;
		}

		/// <summary>
		/// Returns null when no code matches.
		/// </summary>
		public static Relation GetRelation (string code) {
			var relation = GetListOfRelation (Language.Spanish).Where (r => r.Code == code.ToUpper ()).FirstOrDefault ();
			return relation;
		}

		public enum Language {
			Spanish,
			English
		}

		public static readonly Relation Wife = new Relation ("WF", "WIFE", "ESPOSA");
		public static readonly Relation Husband = new Relation ("HU", "HUSBAND", "ESPOSO");
		public static readonly Relation Child = new Relation ("CH", "CHILD", "HIJO");
		public static readonly Relation Brother = new Relation ("BO", "BROTHER", "HERMANO");
		public static readonly Relation Sister = new Relation ("ST", "SISTER", "HERMANA");
		public static readonly Relation Father = new Relation ("FA", "FATHER", "PADRE");
		public static readonly Relation Mother = new Relation ("MO", "MOTHER", "MADRE");
		public static readonly Relation Aunt = new Relation ("AT", "AUNT", "TÍA");
		public static readonly Relation Uncle = new Relation ("UC", "UNCLE", "TÍO");
		public static readonly Relation Grandfather = new Relation ("GF", "GRANDFATHER", "ABUELO");
		public static readonly Relation Grandmother = new Relation ("GM", "GRANDMOTHER", "ABUELA");
		public static readonly Relation Cousin = new Relation ("CO", "COUSIN", "PRIMO(A)");
		public static readonly Relation FatherInLaw = new Relation ("FL", "FATHERINLAW", "SUEGRO");
		public static readonly Relation MotherInLaw = new Relation ("ML", "MOTHERINLAW", "SUEGRA");
		public static readonly Relation Debtor = new Relation ("DB", "DEBTOR", "DEUDOR");
		public static readonly Relation Grandchild = new Relation ("GC", "GRANDCHILD", "NIETO");
		public static readonly Relation Other = new Relation ("OT", "OTHER", "OTRO");
		public static readonly Relation Estate = new Relation ("ES", "ESTATE", "HEREDERO");
		public static readonly Relation Insured = new Relation ("IN", "INSURED", "ASEGURADO");
		public static readonly Relation FuneralHome = new Relation ("FH", "FUNERAL HOME", "FUNERARIA");
		public static readonly Relation CesionaryIns = new Relation ("CS", "CESIONARY INS", "CESIONARIO INS");
		public static readonly Relation CesionaryInd = new Relation ("CE", "CESIONARY IND", "CESIONARIO IND");
		public static readonly Relation FinancialInst = new Relation ("FI", "FINANCIAL INST.", "INST. FINANCIERA");
		public static readonly Relation Niece = new Relation ("NI", "NIECE", "SOBRINA");
		public static readonly Relation Nephew = new Relation ("NE", "NEPHEW", "SOBRINO");
		public static readonly Relation Partner = new Relation ("PA", "PARTNER", "PAREJA");
		public static readonly Relation BrotherInLaw = new Relation ("BI", "BROTHER-IN-LAW", "CUÑADO");
		public static readonly Relation SisterInLaw = new Relation ("SI", "SISTER-IN-LAW", "CUÑADA");
		public static readonly Relation Guardian = new Relation ("GU", "LEGAL GUARDIAN", "TUTOR LEGAL");
		public static readonly Relation SonInLaw = new Relation ("SL", "SON-IN-LAW", "YERNO(A)");

		/// <summary>
		/// Builds a new list on each call, sorted by the text of the chosen language, so callers
		/// can change it freely.
		/// </summary>
		public static List<Relation> GetListOfRelation(Language language = Language.Spanish) {
			List<Relation> data = new List<Relation>() {
				Wife,
				Husband,
				Child,
				Brother,
				Sister,
				Father,
				Mother,
				Aunt,
				Uncle,
				Grandfather,
				Grandmother,
				Cousin,
				FatherInLaw,
				MotherInLaw,
				Debtor,
				Grandchild,
				Other,
				Estate,
				Insured,
				FuneralHome,
				CesionaryIns,
				CesionaryInd,
				FinancialInst,
				Niece,
				Nephew,
				Partner,
				BrotherInLaw,
				SisterInLaw,
				Guardian,
				SonInLaw
			};

			if (language == Language.Spanish) {
				return data.OrderBy(d => d.SpanishDescription).ToList();
			}
			return data.OrderBy(d => d.Description).ToList();
		}
	}
}
