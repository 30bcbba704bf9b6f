using Rennetor.NData;
using System.Collections.Generic;

namespace Rennetor.Communication
{
	/// <summary>
	/// associates a command answer with a message so it can be returned immediately instead of regenerating it
	/// </summary>
	public class AnswerCache
	{
		/// <summary>
		/// The shared AnswerCache object
		/// </summary>
		private static AnswerCache instance;
		private static readonly object InstanceLock = new object();
		private readonly object SyncLock = new object();
		/// <summary>
		/// message to CommandAnswer
		/// </summary>
		private IDictionary<string, CommandAnswer> answerMap = new Dictionary<string, CommandAnswer>();

		private static int MAX_BYTES = 2000000;
		private int nBytes = 0;
		private int nGet = 0;
		private int nGetFound = 0;

		/// <summary>
		/// Returns (and creates, if needed) the AnswerCache object.
		/// </summary>
		/// <returns> the AnswerCache object </returns>
		public static AnswerCache GetInstance()
		{
			lock(InstanceLock)
			{
				if(instance == null)
				{
					instance = new AnswerCache();
				}
				return instance;
			}
		}

		/// <summary>
		/// Checks if a message is stored in the cache and retrieves it.
		/// This method is thread-safe.
		/// </summary>
		/// <param name="message"> the message to retrieve
		/// </param>
		/// <returns> the answer associated with message or null </returns>
		public CommandAnswer Get(string message)
		{
			lock(SyncLock)
			{
				nGet++;
				CommandAnswer ca;
				if(answerMap.TryGetValue(message, out ca))
				{
					nGetFound++;
					return ca;
				}
				return null;
			}
		}

		/// <summary>
		/// Adds a new pair consisting of a message and a CommandAnswer object to the cache. In the case when
		/// the message is already in the cache and the answer isn't, the answer will be updated with the
		/// parameter answer.
		/// This method is thread-safe.
		/// </summary>
		/// <param name="message"> key for answer </param>
		/// <param name="answer"> answer associated with message </param>
		public void Add(string message, CommandAnswer answer)
		{
			lock(SyncLock)
			{
				if(answerMap.ContainsKey(message))
				{
					nBytes -= message.Length;
				}
				answerMap[message] = answer;
				nBytes += message.Length;
				if(nBytes > MAX_BYTES)
				{
					answerMap.Clear();
					nBytes = 0;
				}
			}
		}

		public override string ToString()
		{
		  lock(SyncLock)
		  {
			return answerMap.Count + " answers, " + nBytes + " message bytes, " + nGetFound + "/" + nGet + " hits";
		  }
		}
	}

}
