/*
 * Stores the e-sign number generator's state in shared preferences, with the prefixes as a JSON
 * array string and the sequence as an int, written together in one editor whose Apply commits
 * asynchronously.
 */
using System.Collections.Generic;
using Android.Content;
using Newtonsoft.Json;
using PelvoFen.Domain.Applications;

namespace SyraRix.repositories
{
    public class PreferenceBackedESignNumberRepository : IESignNumberRepository
    {
        const string PrefixKey = "esign.prefixes";
        const string SequenceKey = "esign.sequence";
        readonly ISharedPreferences _preferences;

        public PreferenceBackedESignNumberRepository(ISharedPreferences preferences)
        {
            _preferences = preferences;
        }

        public void Save(ESignNumberGeneratorState state)
        {
            _preferences.Edit().PutString(PrefixKey, JsonConvert.SerializeObject(state.Prefixes)).PutInt(SequenceKey, state.Sequence).Apply();
        }

        public ESignNumberGeneratorState Load()
        {
            // A state that was never saved loads as sequence 0 and, from the "[]" default, an
            // empty prefix list.
            return new ESignNumberGeneratorState
            {
                Sequence = _preferences.GetInt(SequenceKey,0),
                Prefixes = JsonConvert.DeserializeObject<List<string>>(_preferences.GetString(PrefixKey,"[]")),
            };
        }
    }
}
