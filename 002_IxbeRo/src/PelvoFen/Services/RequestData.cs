using System;
using System.Collections.Generic;

using Android.Util;

namespace PelvoFen.Services
{
	/// <summary>
	/// A dictionary wrapper exposed through IRequestData; the constructor copies the given entries.
	/// </summary>
	public class RequestData : Dictionary<String,Object>, IRequestData
	{
		public RequestData(Dictionary<String, Object> dict) : base(dict) {}
	}
}
