// Stand-in for the game's server side (not the real server): base of one command service (one cid).
// Each service maps cmd names to handlers; a handler returns the business reply the client's
// handler reads: {"status":true|false,"data":...,"error":{"code":"1CCNNEE"}}.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public abstract class CmdService
	{
		public delegate JObject Handler(Account account, JObject data);

		private class Entry
		{
			public int Number;
			public bool Direct;
			public Handler Handler;
		}

		public readonly string Cid;

		protected readonly Server server;

		/// <summary>The "CC" part of this service's error codes.</summary>
		private readonly int systemCode;

		private readonly Dictionary<string, Entry> handlers = new Dictionary<string, Entry>();

		/// <summary>Error "EE" for a command the server does not know: an ordinary failure for the client.</summary>
		public const int ErrUnknownCmd = 99;

		protected CmdService(Server server, string cid, int systemCode)
		{
			this.server = server;
			Cid = cid;
			this.systemCode = systemCode;
		}

		protected ServerSettings Settings { get { return server.Settings; } }

		/// <summary>
		/// number is the "NN" part of the command's error codes; direct commands (appDirCmd_*) run
		/// without a signed-in account.
		/// </summary>
		protected void On(string cmd, int number, Handler handler, bool direct = false)
		{
			handlers.Add(cmd, new Entry { Number = number, Direct = direct, Handler = handler });
		}

		public bool Knows(string cmd)
		{
			return cmd != null && handlers.ContainsKey(cmd);
		}

		public bool IsDirect(string cmd)
		{
			Entry entry;
			return cmd != null && handlers.TryGetValue(cmd, out entry) && entry.Direct;
		}

		public JObject Handle(Account account, string cmd, JObject data)
		{
			Entry entry;
			if (cmd == null || !handlers.TryGetValue(cmd, out entry))
			{
				Console.WriteLine("[GameServer] unknown cmd " + Cid + "/" + cmd);
				return UnknownCmd(systemCode);
			}
			try
			{
				return entry.Handler(account, data);
			}
			catch (BusinessError e)
			{
				return Fail(ErrorCode(systemCode, entry.Number, e.Error));
			}
		}

		public static JObject Ok(JToken data = null)
		{
			return new JObject { ["status"] = true, ["data"] = data ?? new JObject() };
		}

		public static JObject Fail(string code)
		{
			return new JObject { ["status"] = false, ["data"] = new JObject(), ["error"] = new JObject { ["code"] = code } };
		}

		public static JObject UnknownCmd(int systemCode)
		{
			return Fail(ErrorCode(systemCode, 0, ErrUnknownCmd));
		}

		/// <summary>
		/// "1 CC NN EE", e.g. system 10, command 01, error 33 gives "1100133".
		/// </summary>
		public static string ErrorCode(int system, int number, int error)
		{
			return "1" + system.ToString("D2") + number.ToString("D2") + error.ToString("D2");
		}

		/// <summary>
		/// Thrown by a handler to answer status false with the error "EE" of the running command.
		/// </summary>
		public class BusinessError : Exception
		{
			public readonly int Error;

			public BusinessError(int error) : base("business error " + error)
			{
				Error = error;
			}
		}

		/// <summary>
		/// A required request field; a missing one is a bad-request business error.
		/// </summary>
		protected static JToken Need(JObject data, string key)
		{
			JToken value = data[key];
			if (value == null || value.Type == JTokenType.Null)
				throw new BusinessError(ErrBadRequest);
			return value;
		}

		/// <summary>Error "EE" for a request that lacks a field or has a wrong one.</summary>
		public const int ErrBadRequest = 1;
	}
}
