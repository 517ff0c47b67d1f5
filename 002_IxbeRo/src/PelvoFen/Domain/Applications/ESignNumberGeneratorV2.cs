using System;
using System.Collections.Generic;

namespace PelvoFen.Domain.Applications
{
	/// <summary>
	/// Hands out e-sign numbers: a prefix given by the server followed by a sequence number. Each
	/// prefix serves the sequences from first to last; then the next prefix is taken. The state is
	/// saved after every change, and the server is asked for prefixes until prefixesToKeep are held.
	/// </summary>
	public class ESignNumberGeneratorV2
	{
		readonly IESignNumberRepository _repository;
		readonly int _firstSequence;
		readonly int _lastSequence;
		readonly int _prefixesToKeep;

		public ESignNumberGeneratorV2(IESignNumberRepository repository, int firstSequence, int lastSequence, int prefixesToKeep)
		{
			_repository = repository;
			_firstSequence = firstSequence;
			_lastSequence = lastSequence;
			_prefixesToKeep = prefixesToKeep;
		}

		public int NumberOfPrefixesNeeded
		{
			get { return Math.Max(0, _prefixesToKeep - Load().Prefixes.Count); }
		}

		public void AddPrefixes(List<string> prefixes)
		{
			var state = Load();
			foreach (var prefix in prefixes ?? new List<string>())
				state.Prefixes.Add(prefix);
			_repository.Save(state);
		}

		/// <summary>
		/// Throws InvalidOperationException when no prefix is left: a sync brings new ones.
		/// </summary>
		public string Next()
		{
			var state = Load();
			if (state.Sequence < _firstSequence)
				state.Sequence = _firstSequence;
			if (state.Prefixes.Count == 0)
				throw new InvalidOperationException("No e-sign numbers are left; sync to get more.");

			var number = state.Prefixes[0] + state.Sequence.ToString().PadLeft(_lastSequence.ToString().Length, '0');
			state.Sequence++;
			if (state.Sequence > _lastSequence)
			{
				state.Prefixes.RemoveAt(0);
				state.Sequence = _firstSequence;
			}
			_repository.Save(state);
			return number;
		}

		ESignNumberGeneratorState Load()
		{
			var state = _repository.Load() ?? new ESignNumberGeneratorState();
			state.Prefixes = new List<string>(state.Prefixes ?? new List<string>());
			return state;
		}
	}
}
