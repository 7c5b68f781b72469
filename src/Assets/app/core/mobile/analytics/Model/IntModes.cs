/*
 * Holds the string key of each interactive mode as a constant. Many keys come in pairs where the
 * second value is the first plus "_cm", for example "lucky_dip" and "lucky_dip_cm". A few keys,
 * such as game_abc, have no such twin.
 */
namespace Dramevio.PreSchool.Model
{
    public static class IntModes
    {
        //int modes
        public const string WORD_TAP_LISTEN = "word_tap_listen";
        public const string WORD_OBJECT_CLICK = "word_object_click";
        public const string WORD_LISTEN_CLICK = "word_listen_click";
        public const string PRE_CM_SENTENCE_LISTEN = "pre_cm_sentence_listen";
        public const string PRE_CM_SENTENCE_REPEAT = "pre_cm_sentence_repeat";
        public const string PRE_CM_LISTEN_CLICK = "pre_cm_listen_click";
        public const string WORD_DRAG_LISTEN = "word_drag_listen";
        public const string WORD_DRAG_REPEAT = "word_drag_repeat";
        public const string LUCKY_DIP = "lucky_dip";
        public const string LUCKY_DIP_CM = "lucky_dip_cm";
        public const string GAME_SHOOTING = "game_shooting";
        public const string GAME_SHOOTING_CM = "game_shooting_cm";
        public const string WHEEL_OF_FORTUNE = "wheel_of_fortune";
        public const string WHEEL_OF_FORTUNE_CM = "wheel_of_fortune_cm";
        public const string WHACK_A_MOLE = "whack_a_mole";
        public const string WHACK_A_MOLE_CM = "whack_a_mole_cm";
        public const string GAME_SCRATCH = "game_scratch";
        public const string GAME_SCRATCH_CM = "game_scratch_cm";
        public const string FLASHCARDS = "flashcards";
        public const string FLASHCARDS_CM = "flashcards_cm";
        public const string GAME_SNAILS = "game_snails";
        public const string GAME_SNAILS_CM = "game_snails_cm";
        /// <summary>
        /// The value spells the word as "pinguins", unlike the constant name, so a text search for
        /// the name's spelling will not find it.
        /// </summary>
        public const string GAME_PENGUINS = "pinguins_speak";
        public const string GAME_PENGUINS_CM = "pinguins_speak_cm";
        public const string GAME_TESLA = "game_tesla";
        public const string GAME_TESLA_CM = "game_tesla_cm";
        public const string GAME_ABC = "game_abc";
        /// <summary>
        /// The values from here to the cartoon key end in "_int_mode", although the constant names
        /// put INTMODE first or leave it out.
        /// </summary>
        public const string INTMODE_DANCE = "dance_int_mode";
        public const string AR_DANCE = "ar_dance_int_mode";
        public const string INTMODE_JINGLE = "song_int_mode";
        public const string INTMODE_LISTINING = "listening_int_mode";
        public const string INTMODE_CARTOON = "cartoon_int_mode";
        public const string MATCH_PAIRS = "match_pairs";
        public const string MATCH_PAIRS_CM = "match_pairs_cm";
        /// <summary>
        /// These three values keep an uppercase A, B or AB suffix, so lowercasing a key before
        /// comparing would stop it matching.
        /// </summary>
        public const string PRE_CM_OBJECT_REPEAT_A = "pre_cm_object_repeat_A";
        public const string PRE_CM_OBJECT_REPEAT_B = "pre_cm_object_repeat_B";
        public const string PRE_CM_OBJECT_REPEAT_AB = "pre_cm_object_repeat_AB";
        public const string FEEDING = "feeding";
        /// <summary>
        /// The feeding variants use "panda_" values whose wording differs from their constant
        /// names, so look them up by value when tracing a mode string.
        /// </summary>
        public const string FEEDING_LISTEN = "panda_tap_listen";
        public const string FEEDING_REPEAT = "panda_speak";
        public const string FEEDING_SHOW = "panda_click";
        /// <summary>
        /// This value contains a capital I, so like the A and B keys it only matches with the same
        /// case.
        /// </summary>
        public const string AR_EMOTIONS = "ar_emotions_Intmode";
    }
}
