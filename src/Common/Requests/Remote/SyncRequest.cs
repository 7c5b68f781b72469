/*
 * Base for one request inside a batched sync call: subclasses supply GET and POST arguments
 * through the Collect methods, and ProcessResponse later stores the shared reply as Result.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System;
	using System.Collections.Generic;
	using JetBrains.Annotations;
	using Dramevio.Common.Requests.Core;
	using Newtonsoft.Json;

	/// <summary>
	/// Single request in synchronous group.
	///
	/// <typeparam name="TResponseType">Common <see cref="DataResponse"/> type</typeparam>
	/// </summary>
	public abstract class SyncRequest<TResponseType> : ISyncRequest where TResponseType : DataResponse
	{
		protected SyncRequest()
		{
		}

		public Type ResponseType
		{
			get { return typeof(TResponseType); }
		}

		public TResponseType Result { get; private set; }

		[JsonProperty("serverTime")]
		public long ServerTime { get; private set; }

		/// <summary>
		/// <see cref="ISyncRequest.CollectGetArgs"/>
		/// </summary>
		public virtual Dictionary<string, string> CollectGetArgs()
		{
			return null;
		}

		/// <summary>
		/// <see cref="ISyncRequest.CollectPostArgs"/>
		/// </summary>
		public virtual Dictionary<string, string> CollectPostArgs()
		{
			return null;
		}

		public void ProcessResponse(object response)
		{
			// The as-cast gives a null Result, not an exception, when the object is null or of
			// another type.
			Result = response as TResponseType;
		}
	}
}
