using System;
using System.Collections.Generic;

namespace PelvoFen.Services
{
	/// <summary>
	/// The values a screen was started with.
	/// </summary>
	public interface IRequestData : IDictionary<String, Object>
	{
	}
}
