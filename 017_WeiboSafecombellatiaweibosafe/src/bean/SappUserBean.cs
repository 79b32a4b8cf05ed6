/*
 * Holds one account profile: text fields such as id, screen name, location, description, avatar
 * address, language, reason and group, plus integer counts and status codes. There is no
 * constructor with arguments, so callers build it with the setters. Every string starts as "" and
 * Gender starts as "n", so a fresh instance never returns null from its getters. Those values only
 * change when a setter assigns null.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappUserBean
    {
        /// <summary>
        /// An empty-string default lets callers concatenate or take Length before the value is
        /// filled.
        /// </summary>
        private string id="";
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string screenName = "";
        public string ScreenName
        {
            get { return screenName; }
            set { screenName = value; }
        }
        private string location = "";
        public string Location
        {
            get { return location; }
            set { location = value; }
        }
        private string description = "";
        public string Description
        {
            get { return description; }
            set {
                description = value;
            }
        }
        private string profileImageUrl = "";
        public string ProfileImageUrl
        {
            get { return profileImageUrl; }
            set { profileImageUrl = value; }
        }
        /// <summary>
        /// Defaults to "n" rather than "", matching SappV2FansAttenBean's default for Gender.
        /// </summary>
        private string gender = "n";
        public string Gender
        {
            get { return gender; }
            set { gender = value; }
        }
        /// <summary>
        /// The counts default to 0, so an unset count cannot be told apart from a real zero.
        /// </summary>
        private int followersCount;
        public int FollowersCount
        {
            get { return followersCount; }
            set { followersCount = value; }
        }
        private int friendsCount;
        public int FriendsCount
        {
            get { return friendsCount; }
            set { friendsCount = value; }
        }
        private int statusesCount;
        public int StatusesCount
        {
            get { return statusesCount; }
            set { statusesCount = value; }
        }
        private int favouritesCount;
        public int FavouritesCount
        {
            get { return favouritesCount; }
            set { favouritesCount = value; }
        }
        /// <summary>
        /// Kept as an int here, while SappV2FansAttenBean keeps its Verified as a string starting
        /// at "0"; converting between the two needs an explicit parse or ToString.
        /// </summary>
        private int verified;
        public int Verified
        {
            get { return verified; }
            set { verified = value; }
        }
        private int verifiedType;

        public int VerifiedType
        {
            get { return verifiedType; }
            set { verifiedType = value; }
        }
        private int onlineStatus;
        public int OnlineStatus
        {
            get { return onlineStatus; }
            set { onlineStatus = value; }
        }
        /// <summary>
        /// Also defaults to 0 and is set only through its setter, like the other counts.
        /// </summary>
        private int biFollowersCount;
        public int BiFollowersCount
        {
            get { return biFollowersCount; }
            set { biFollowersCount = value; }
        }
        private string lang = "";
        public string Lang
        {
            get { return lang; }
            set { lang = value; }
        }
        private string reason = "";
        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }
        /// <summary>
        /// Group, like Reason and Lang, starts as "" and is set only through its setter.
        /// </summary>
        private string group = "";
        public string Group
        {
            get { return group; }
            set { group = value; }
        }
    }
}
