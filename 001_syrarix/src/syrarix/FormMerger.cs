using System;
using System.Collections.Generic;
using System.Json;
using SyraRix.Utils;

namespace SyraRix
{
	public class FormMerger
	{
		public JsonMerger Merger { get; set; }
		private Dictionary<string, HashSet<JsonObject>> Disclaimers { get; set; }
        private Dictionary<string, JsonObject> Signatures { get; set; }

        private JsonArray Controls { get; set; }
        private JsonObject Data { get; set; }
        private List<DisclaimerMigration> DisclaimerMigrations { get; set; }

        public FormMerger(JsonMerger merger)
        {
            Disclaimers = new Dictionary<string, HashSet<JsonObject>>();
            Signatures = new Dictionary<string, JsonObject>();
            Data = new JsonObject();
            Controls = new JsonArray();
            DisclaimerMigrations = new List<DisclaimerMigration>();
            Merger = merger;
        }

        public void Merge(JsonValue form)
        {
            // Appends after the pages merged so far; signing pages are only added in Build.
            Merge(form, Controls.Count);
        }

        public void Merge(JsonValue form, int positionToAddPages)
        {
            // Consent texts and signatures are lifted out before empty pages are pruned, so a page
            // holding only those is dropped too. The incoming form is modified in place.
            var disclaimers = RemoveControlsOfType(form, "disclaimer");
            var signatures = RemoveControlsOfType(form, "signature");

            AddDisclaimers(disclaimers);
            AddSignatures(signatures);

            RemoveEmptyPages(form);

            var formControls = (JsonArray)form.Get("controls", new JsonArray());

            // Inserting in reverse at a fixed index keeps the form's page order; for pages P1, P2
            // at position 3 they end up at 3 and 4.
            for (int i = formControls.Count; i > 0; i--)
            {
                Controls.Insert(positionToAddPages, formControls[i - 1]);
            }

            var formData = form.Get("data", new JsonObject());
            // Later form data is merged over earlier data using the supplied merger.
            Data = (JsonObject)Merger.Merge(Data, formData);
        }

        public void MoveDisclaimers(string moveFrom, string moveTo)
        {
            DisclaimerMigrations.Add(new DisclaimerMigration(moveFrom, moveTo));
        }

        public JsonObject Build()
        {
            // Migrations run in the order they were registered and only here, so a chain A to B
            // then B to C carries A's texts on to C; registering them in the other order would
            // leave A's texts on B, which has already been dropped.
            DisclaimerMigrations.ForEach(x => MoveDisclaimers(x));
            BuildSignaturePages();

            return new JsonObject()
            {
                { "controls", Controls },
                { "data", Data }
            };
        }

        class DisclaimerMigration
        {
            public string From { get; private set; }
            public string To { get; private set; }

            public DisclaimerMigration(string migrateFrom, string migrateTo) {
                From = migrateFrom;
                To = migrateTo;
            }
        }

        private JsonObject AddGap()
        {
            return new JsonObject {
                { "type", "Gap" }
            };
        }

        private void AddSignatures(IEnumerable<JsonObject> signaturesToAdd)
        {
            foreach (var signature in signaturesToAdd)
            {
                var id = (string)signature.Get("id", "");
                // A later signature with the same id replaces an earlier one, so each id yields
                // exactly one signing page.
                Signatures[id] = signature;
            }
        }

        private void AddDisclaimers(IEnumerable<JsonObject> disclaimersToAdd)
        {
            foreach (var disclaimer in disclaimersToAdd)
            {
                var signatures = (JsonArray)disclaimer.Get("signatures", new JsonArray());
                foreach (var signature in signatures)
                {
                    var signatureId = (string)signature;
                    if (!Disclaimers.ContainsKey(signatureId))
                    {
                        // Consent texts are deduplicated per signature by their "title", so two
                        // forms with the same title contribute only the first one added.
                        Disclaimers[signatureId] = new HashSet<JsonObject>(new DisclaimerComparer("title"));
                    }

                    Disclaimers[signatureId].Add(disclaimer);
                }
            }
        }

        private void RemoveSignature(string signatureId)
        {
            Signatures.Remove(signatureId);
            Disclaimers.Remove(signatureId);
        }

        private void MoveDisclaimers(DisclaimerMigration migration)
        {
            // The target signature must already have consent texts collected, otherwise the
            // indexer throws; a source with no consent texts is skipped.
            if(Disclaimers.ContainsKey(migration.From))
            {
                foreach (var disclaimer in Disclaimers[migration.From])
                {
                    Disclaimers[migration.To].Add(disclaimer);
                }
                // The source signature is dropped along with its consent texts, so it gets no
                // closing page of its own.
                RemoveSignature(migration.From);
            }
        }

        bool DisclaimerRequiresSignature(JsonObject disclaimer, string signatureId)
        {
            var signatures = (JsonArray) disclaimer.Get("signatures", new JsonArray());

            for (int i = 0; i < signatures.Count; i++)
            {
                if (signatureId.Equals(((string) signatures[i])))
                {
                    return true;
                }
            }

            return false;
        }

        bool SignatureHasId(JsonObject signature, string id)
        {
            return ((string)signature.Get("id", "")).Equals(id);
        }

        void BuildSignaturePages()
        {
            // One closing page per signature, holding its consent texts followed by the signature
            // field itself.
            foreach (var signatureId in Signatures.Keys)
            {
                var signature = Signatures[signatureId];
                // Every collected signature needs at least one consent text naming its id,
                // otherwise this lookup throws.
                var disclaimers = Disclaimers[signatureId];
                var elements = new JsonArray();
                elements.AddRange(disclaimers);
                elements.Add(signature);

                // Falls back to "Signature" as the page title when the signature has no label.
                var signatureLabel = (string)Signatures[signatureId].Get("label", "Signature");

                var signaturePage = new JsonObject
                {
                    { "title", signatureLabel },
                    { "elements", elements }
                };

                ((JsonArray)Controls).Add(signaturePage);
            }
        }

        IEnumerable<JsonObject> RemoveControlsOfType(JsonValue form, string type)
        {
            var removedControls = new List<JsonObject>();

            foreach (var page in (JsonArray)form.Get("controls", new JsonArray()))
            {
                var elements = (JsonArray)((JsonObject)page).Get("elements", new JsonArray());
                for (var index = 0; index < elements.Count; index++)
                {
                    var element = (JsonObject)elements[index];
                    var elementType = (string)element.Get("type", "");
                    if (elementType.Equals(type, StringComparison.CurrentCultureIgnoreCase))
                    {
                        removedControls.Add(element);
                        // Stepping the index back after removal keeps the element that shifted
                        // into this slot from being skipped.
                        elements.RemoveAt(index);
                        index--;
                    }
                }
            }

            return removedControls;
        }

        void RemoveEmptyPages(JsonValue form)
        {
            var pages = (JsonArray)form.Get("controls", new JsonArray());

            for (var i = 0; i < pages.Count; i++)
            {
                var page = (JsonObject)pages[i];
                if (PageIsEmpty(page))
                {
                    pages.RemoveAt(i);
                    i--;
                }
            }
        }

        bool PageIsEmpty(JsonObject page)
        {
            var elements = (JsonArray)page.Get("elements", new JsonArray());
            return elements.Count == 0;
        }

        class DisclaimerComparer : IEqualityComparer<JsonObject>
        {
            public string Key { get; private set; }

            public DisclaimerComparer(string key) {
                Key = key;
            }
            
            /// <summary>
            /// Objects missing the key compare equal to each other, since both read as an empty
            /// string.
            /// </summary>
            public bool Equals(JsonObject x, JsonObject y)
            {
                return ((string)x.Get(Key, "")).Equals((string)y.Get(Key, ""));
            }

            public int GetHashCode(JsonObject obj)
            {
                return ((string)obj.Get(Key, "")).GetHashCode();
            }
        }
	}
}
