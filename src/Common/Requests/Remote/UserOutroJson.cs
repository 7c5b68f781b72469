
namespace Dramevio.Common.Requests.Remote
{
	using System.Linq;
	using System.Collections.Generic;
	using Core;
	using Newtonsoft.Json;


	/// <summary>
	/// Outro server-side response model.
	/// </summary>
	public class UserOutroJson
	{
		/// <summary>
		/// The outro score shown on the clip-free section of the outro screen.
		/// </summary>
		public int outroscore;

		/// <summary>
		/// The number of points for the session, or the total (if multiple
		/// sessions happened during a lesson).
		/// </summary>
		public int points;

		/// <summary>
		/// Session status. (-1, 0 or 1)
		/// </summary>
		public int status;

		/// <summary>
		/// Game or lesson mode.
		/// </summary>
		public string modename;

		/// <summary>
		/// Lesson ID (used in some cases by some server implementations).
		/// </summary>
		public string lessonNumber;

		/// <summary>
		/// Session type: "minigame" or something
		/// </summary>
		public string type;

		/// <summary>
		/// Session language code. For instance: "eng".
		/// Used for Ranking/School/Family/Session message or screen.
		/// </summary>
		public string lessonLanguage;

		/// <summary>
		/// Lesson type/mode.  Like "language".
		/// Used for Ranking/School/Family screen.
		/// </summary>
		public string lessonType;

		/// <summary>
		/// Lesson/Session image URL.
		/// Used for Ranking/School/Family/Session message or screen.
		/// </summary>
		public string lessonIconURL;

		/// <summary>
		/// Columns of the leaderboard, suggested to be displayed in the user
		/// interface. Format is unspecified.
		/// </summary>
		public List<string> displayFields;
		/// <summary>
		/// No member here has a JsonProperty name, so each JSON key must match the field name, and
		/// renaming a field stops it binding. An absent key leaves the default: 0 for ints, false
		/// for bools, null for strings and lists. So an absent status reads the same as status 0,
		/// and an absent summary_weighting reads as 0, outside 1 to 3.
		/// </summary>
		public List<string> altdisplayFields;

		/// <summary>
		/// Teachables in the session that have attached results.
		/// </summary>
		public List<UserTeachableEntry> resultTeachables;

		/// <summary>
		/// All of the all-time rankings for this family account.
		/// </summary>
		public List<UserRankingEntry> allTimeRanking;

		/// <summary>
		/// The rankings for this family account.
		/// </summary>
		public List<UserRankingEntry> ranking;

		/// <summary>
		/// The locale of the session. (th_TH)
		/// </summary>
		public string locale;

		/// <summary>
		/// The name of the current lesson. Used during the 'Saving' screen.
		/// </summary>
		public string topicName;

		/// <summary>
		/// The API version of the reporting server.
		/// </summary>
		public string v;

		/// <summary>
		/// The subscription ID. May be used on some servers.
		/// </summary>
		public string spid;

		/// <summary>
		/// How long to display the 'Saving' screen, if applicable.
		/// Is used to display the % score.
		/// 1, 2 or 3.
		/// </summary>
		public int summary_weighting;

		/// <summary>
		/// A string, so it is compared as text, not as a number.
		/// </summary>
		public string userId;

		/// <summary>
		/// Indicating the text to display under the Objectives/Instructions
		/// toolbar button. Multi-language (non-RTL) Unicode HTML is supported.
		/// </summary>
		public string description;

		/// <summary>
		/// Possibly used on the summary web page.
		/// Not implemented yet.
		/// </summary>
		public string packageId;

		/// <summary>
		/// A string; when read with Json.NET, a numeric JSON value still binds here as text.
		/// </summary>
		public string packageShortName;

		/// <summary>
		/// Same as packageId: text, so leading zeros survive.
		/// </summary>
		public string topicId;

		/// <summary>
		/// Selected profile. Used during the 'Saving' screen.
		/// Selected profile. Used during the 'Ranking' and 'School/Family' screen.
		/// </summary>
		public string userName;
		/// <summary>
		/// These four are separate keys, each null when the response leaves it out.
		/// </summary>
		public string nickName;
		public string schoolName;
		public string className;
		/// <summary>
		/// UserRankingEntry spells this photourl. Json.NET matches names case-insensitively, so
		/// either key spelling binds to both.
		/// </summary>
		public string photoUrl;

		/// <summary>
		/// Contains the host URL for the imported Bronze Audio. The service
		/// looks like a static file server, where all static imported assets
		/// reside in that host. Used during the 'Saving' screen.
		/// Used during the 'Ranking' and 'School/Family' screen.
		/// </summary>
		public string mediaHost;

		/// <summary>
		/// Used during Ranking screen.
		/// Since Five.
		/// </summary>
		public string topicImagesFolder2;
		/// <summary>
		/// Pairs with topicImagesFolder2 above. Both are null when absent.
		/// </summary>
		public string topicImagesType2;

		/// <summary>
		/// Results for the current family user.
		/// </summary>
		public class UserTeachableEntry
		{
			/// <summary>
			/// A list containing the spoken words received from the ASR.
			/// Used for Outro and AsrProcessor services.
			/// </summary>
			public List<string> asrwords;

			/// <summary>
			/// A list containing the recognition score. Required for each entry
			/// in the asr-words attribute.
			/// Used for Outro and AsrProcessor services.
			/// Not implemented yet.
			/// </summary>
			public List<string> asrscores;

			/// <summary>
			/// The total score, between 0-100. If this value is above a
			/// threshold (set in the eLT config), then this item will be
			/// reported to eLT with the "posi" IDM code. Required when using
			/// eLT speech analysis.
			/// Used for Outro and AsrProcessor services.
			/// Not implemented yet.
			/// </summary>
			public int asrtotalscore;

			/// <summary>
			/// The pronunciation score, between 0-100. Required when using eLT
			/// speech analysis. Editors can optionally display this value
			/// (not implemented yet). This value is used by some servers.
			/// Used for Outro and AsrProcessor services.
			/// Not implemented yet.
			/// </summary>
			public int asrtotalpronscore;

			/// <summary>
			/// URL to the audio that was recording during this session. All
			/// properties are ignored except "path", which is a Base64
			/// encoded, HTTP POSTABLE WAV URL to the audio that was recorded
			/// during this teachable session. Used by server implementations.
			/// Not implemented yet.
			/// </summary>
			public string useraudio;

			/// <summary>
			/// The original text for this item. Not implemented yet.
			/// Not implemented yet.
			/// </summary>
			public string text;

			/// <summary>
			/// The original transcript text for this item (if transcript data
			/// is present). Not implemented yet.
			/// Not implemented yet.
			/// </summary>
			public string transcript;

			/// <summary>
			/// The original audio used for this item (if audio data is
			/// present). Not implemented yet.
			/// </summary>
			public string audio;

			/// <summary>
			/// The original image URL for this item
			/// </summary>
			public string image;

			/// <summary>
			/// true if this item is to be treated as 'correct', false if
			/// 'incorrect'. Not implemented yet.
			/// Not implemented yet.
			/// </summary>
			public bool isCorrect;

			/// <summary>
			/// This element must point to a valid Result-XML template.
			/// </summary>
			public string resultXMLTemplate;
		}

		/// <summary>
		/// An entry in the ranking/leaderboard.
		/// </summary>
		public class UserRankingEntry
		{
			/// <summary>
			/// The number of points for a specific session, or the total (if
			/// multiple sessions are allowed.)
			/// </summary>
			public int points;

			/// <summary>
			/// Used for ranking and school/family list.
			/// </summary>
			public string asrAudioBaseURL;

			/// <summary>
			/// Used for ranking and school/family list.
			/// </summary>
			public string photourl;

			/// <summary>
			/// Used for ranking and school/family list.
			/// </summary>
			public string name;

			/// <summary>
			/// Used for school/family list.
			/// </summary>
			public string audio;

			/// <summary>
			/// Used for school/family list.
			/// </summary>
			public List<string> audios;

			/// <summary>
			/// Used for ranking and school/family list.
			/// </summary>
			public int rank;

			/// <summary>
			/// Used for ranking and school/family list.
			/// </summary>
			public int score;

			/// <summary>
			/// True if this score should be treated as the current child's.
			/// </summary>
			public bool own;
		}
	}
}
