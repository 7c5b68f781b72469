// Stand-in for the game's backend: sign-in and account paths (login, register, password, SMS codes, contact checks, WeChat, classes, feedback).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Account
	{
		/// <summary>The answer of an account path, or null for other paths.</summary>
		public static Reply Handle(StateStore state, Content content, string path, IQueryCollection q, Dictionary<string, string> form)
		{
			string Arg(string name) => q.ContainsKey(name) ? q[name].ToString() : null;
			var report = form.TryGetValue("report", out var text) ? JsonNode.Parse(text) as JsonObject : new JsonObject();
			string Field(string name) => Content.Str(report, name, null);
			switch (path)
			{
				case "/api/login":
					return Login(state, state.FindUserByName(Field("username") ?? ""), Field("password"));
				case "/api/register":
					return Register(state, Field("username"), Field("phone"), Field("email"), Field("password"));
				case "/api/update-user-profile":
				{
					var u = state.FindUserByName(Field("phone") ?? "");
					if (u == null) return Api(1, "unknown phone");
					state.Write(d => u.Password = Field("password"));
					return Api(0, null, new JsonObject { ["UserId"] = u.Id, ["signId"] = u.Id });
				}
				case "/api/social-login":
					return SocialLogin(state, Field("oauthId"), Field("wechatUnionId"), Uri.UnescapeDataString((Field("nickname") ?? "").Replace('+', ' ')), Field("phone"));
				case "/main/autologon/wechat.jsp":
				{
					var code = Arg("code");
					if (string.IsNullOrEmpty(code)) return Json(new JsonObject { ["errcode"] = 40029 });
					return Json(new JsonObject { ["errcode"] = 0, ["openid"] = "o" + code, ["unionid"] = "u" + code, ["nickname"] = "WeChat " + code });
				}
				case "/api/wechat/user/exists":
					return Json(new JsonObject { ["exists"] = ByUnion(state, Arg("unionId")) != null });
				case "/api/wechat/phone":
				{
					var u = ByUnion(state, Arg("unionId"));
					return string.IsNullOrEmpty(u?.Phone) ? Api(1, "no phone") : Api(0, null, new JsonObject { ["phone"] = u.Phone });
				}
				case "/api/wechat/phone/exists":
				{
					var u = state.FindUserByName("86" + Arg("phone"));
					return Json(new JsonObject { ["exists"] = u != null && u.UnionId != Arg("unionId") });
				}
				case "/api/phone/check":
					return PhoneCheck(state, Arg("phone"));
				case "/api/sms/send":
				{
					var contact = Arg("contact") ?? "";
					if (!contact.Contains('@') && !contact.All(char.IsDigit) || contact.Length < 5)
						return Api(8, "bad format");
					state.NewSmsCode(contact);
					return Api(0, null);
				}
				case "/api/sms/verify":
				{
					var contact = Arg("contact");
					if (!state.CheckSmsCode(contact ?? "", Arg("code") ?? ""))
						return Api(2, "wrong code");
					var u = state.FindUser(Arg("userId"));
					if (u != null && !contact.Contains('@'))
						state.Write(d => { u.Phone = contact; u.PhoneVerified = 1; });
					return Api(0, null);
				}
				case "/api/user/contact/exists":
					return Json(new JsonObject { ["exist"] = state.FindUserByName(Arg("contact") ?? "") != null });
				case "/api/user/username/exists":
					return Json(new JsonObject { ["exist"] = state.FindUserByName(Arg("username") ?? "") != null });
				case "/service/retrievePassword.jsp":
				{
					var contact = Arg("email") ?? "";
					bool mail = contact.Contains('@');
					if (!mail && !contact.All(char.IsDigit))
						return Json(Handlers.Fail("invalid", 2));
					if (state.FindUserByName(contact) == null)
						return Json(Handlers.Fail("unknown", mail ? 3 : 7));
					Console.WriteLine($"[mail] password reset sent to {contact}");
					return Json(Handlers.Success());
				}
				case "/service/userFeedback.jsp":
					Console.WriteLine($"[feedback] from user {Arg("UserId")}: {text}");
					return Json(Handlers.Success());
				case "/api/class-info":
				{
					var c = FindClass(state, content, Arg("classId"));
					if (c == null) return Json(new JsonObject { ["className"] = null, ["errorCode"] = 4, ["errorDescr"] = "class not found" });
					var school = state.FindUser(Arg("userId"))?.SchoolId;
					if (!string.IsNullOrEmpty(school) && !string.IsNullOrEmpty(c.SchoolId) && school != c.SchoolId)
						return Json(new JsonObject { ["className"] = c.Name, ["errorCode"] = 10, ["errorDescr"] = "other school" });
					return Json(new JsonObject { ["className"] = c.Name, ["errorCode"] = 0 });
				}
			}
			return null;
		}

		/// <summary>A class of the state, or one of the content's classes (put into the state on first use).</summary>
		public static StudyClass FindClass(StateStore state, Content content, string id)
		{
			var c = state.Read(d => id != null && d.Classes.TryGetValue(id, out var x) ? x : null);
			var seed = (content.Root["classes"] as JsonArray)?.FirstOrDefault(n => Content.Str(n, "id") == id);
			if (c != null || seed == null) return c;
			c = new StudyClass { Id = id, Name = Content.Str(seed, "name"), SchoolId = Content.Str(seed, "schoolId", null) };
			state.Write(d => d.Classes[id] = c);
			return c;
		}

		private static Reply Login(StateStore state, User u, string password)
		{
			if (u == null) return Api(1, "user does not exist");
			if (u.Password != password) return Api(2, "password incorrect");
			NewSignin(state, u);
			return Api(0, null, new JsonObject
			{
				["UserId"] = u.Id, ["username"] = u.UserName, ["nickName"] = u.NickName, ["email"] = u.Email,
				["phoneVerified"] = u.PhoneVerified, ["emailVerified"] = u.EmailVerified, ["verificationRequired"] = 0, ["signinId"] = u.SigninId
			});
		}

		private static Reply Register(StateStore state, string userName, string phone, string email, string password)
		{
			var name = userName ?? phone ?? email;
			if (string.IsNullOrEmpty(name) || state.FindUserByName(name) != null) return Api(1, "user exists");
			if (phone != null && state.FindUserByName(phone) != null || email != null && state.FindUserByName(email) != null) return Api(2, "contact in use");
			var u = state.CreateUser(name, password, null);
			state.Write(d =>
			{
				u.Phone = phone;
				u.PhoneVerified = phone != null ? 1 : 0;
				u.Email = email;
				u.EmailVerified = email != null ? 1 : 0;
			});
			NewSignin(state, u);
			return Api(0, null, new JsonObject { ["UserId"] = u.Id, ["signinId"] = u.SigninId, ["verificationRequired"] = 0 });
		}

		/// <summary>Each sign-in gets a new id; the user's latest is kept (checkSignIn tells an earlier one).</summary>
		private static void NewSignin(StateStore state, User u)
		{
			state.Write(d => u.SigninId = Guid.NewGuid().ToString("N"));
		}

		private static Reply SocialLogin(StateStore state, string openId, string unionId, string nickname, string phone)
		{
			var u = ByUnion(state, unionId) ?? (phone != null ? state.FindUserByName(phone) : null) ?? state.CreateUser("wx" + unionId, null, null);
			state.Write(d =>
			{
				u.UnionId = unionId;
				u.NickName = string.IsNullOrEmpty(u.NickName) || u.NickName == u.UserName ? nickname : u.NickName;
				if (phone != null) { u.Phone = phone; u.PhoneVerified = 1; }
			});
			return Login(state, u, u.Password);
		}

		private static Reply PhoneCheck(StateStore state, string phone)
		{
			var users = state.Read(d => d.Users.Values.Where(u => u.Phone == phone).ToList());
			int status = users.Count == 0 ? 1 : users.Any(u => u.PhoneVerified == 1) ? 2 : users.Count == 1 ? 3 : 4;
			return Json(new JsonObject { ["Status"] = status, ["PasswordExists"] = users.Any(u => !string.IsNullOrEmpty(u.Password)) });
		}

		private static User ByUnion(StateStore state, string unionId)
		{
			return state.Read(d => d.Users.Values.FirstOrDefault(u => unionId != null && u.UnionId == unionId));
		}

		/// <summary>The /api answer form: Result "Success", or "Error" with the code the windows handle.</summary>
		private static Reply Api(int errorCode, string error, JsonObject fields = null)
		{
			var o = fields ?? new JsonObject();
			o["Result"] = errorCode == 0 ? "Success" : "Error";
			o["ErrorCode"] = errorCode;
			o["ErrorDescription"] = error;
			return Json(o);
		}

		private static Reply Json(JsonObject o)
		{
			o["serverTime"] = StateStore.NowMs;
			return Reply.Json(o);
		}
	}
}
