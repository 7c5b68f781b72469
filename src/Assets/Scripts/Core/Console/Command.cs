/*
 * Holds one console command's handler, its parameter candidates and a multi-argument flag.
 */
using System;

namespace Dramevio.Core
{
	public class Command
	{
		public Func<string[], string> Handler;
		public string[] ParamCandidates;
		public bool MultipleArgs;
	}
}
