/*
 * Plain data records in the LanlaTix namespace for a user account, profile, referral, daily bonus,
 * charity status and game events. Each struct has one constructor whose parameters are all
 * optional, so callers set only the fields they know and the rest take the listed defaults.
 * Several defaults are -1 or empty strings that act as "not loaded" markers, and the IsAvaliable
 * methods test for exactly those markers. With no arguments, new on a struct yields the
 * zero-initialized value (null strings, zero numbers, false flags), not these defaults, so pass at
 * least one argument to get them.
 */
using UnityEngine;

namespace LanlaTix {
    /// <summary>
    /// Account identifiers and two int flags; the constructor defaults give empty ids and token,
    /// zero flags and group -1.
    /// </summary>
    public struct User {
        public string guestId;
        public string userId;
        public int policyAccepted;
        public int tutorialviewed;
        public string token;
        public int group;

        public User(string guestId = "", string userId = "", int policyAccepted = 0, int tutorialviewed = 0, string token = "", int group = -1) {
            this.guestId = guestId;
            this.userId = userId;
            this.policyAccepted = policyAccepted;
            this.tutorialviewed = tutorialviewed;
            this.token = token;
            this.group = group;
        }
    };

    /// <summary>
    /// Full profile and balance snapshot for one user, with credit counters as long and cash
    /// amounts as float.
    /// </summary>
    public struct UserInfo {

        public string charity;
        public string level;
        public string userId;
        public string lastName;
        public bool gender;
        public string city;
        public string province;
        public string profileImage;
        public string birthDate;
        public string birthDateType;
        public string fbId;
        public string email;
        public string alternativeEmail;
        public int currentBooster;
        public long lifetimeCredit;
        public string dailyDealResetTime;
        public bool tutorialViewed;
        public bool dailyDealViewed;

        public long minLevel;
        public long maxLevel;

        public string lastLogin;
        public string nameLastName;
        public bool drawViewed;
        public bool refUsed;
        public long lastDrawCredit;
        public long currentCredit;
        public long bankCredit;
        public string created;
        public string lastUpdate;
        public string refCode;
        public int status;
        public string name;
        public string country;

        public string cashEmail;
        public float cashBalance;
        public float cashConAmt;
        public long cashConTkt;
        public float cashedoutBalance;
        public float pendingBalance;

        /// <summary>
        /// Defaults mark unset values: currentBooster, lifetimeCredit and status start at -1, the
        /// viewed and used flags start true, and maxLevel is Int64.MaxValue so the minLevel to
        /// maxLevel range has no upper bound until set. cashConAmt and cashConTkt start at 0.1 and
        /// 10000 rather than zero.
        /// </summary>
        public UserInfo(string charity = "", string level = "", string userId = "", string lastName = "", bool gender = false, string city = "", string province = "", string profileImage = "", string birthDate = "",
                        string birthDateType = "", string fbId = "", string email = "", string alternativeEmail = "", int currentBooster = -1,
                        long lifetimeCredit = -1, string dailyDealResetTime = "", bool tutorialViewed = true,
                        bool dailyDealViewed = true, long minLevel = 0, long maxLevel = System.Int64.MaxValue,
                        string lastLogin = "", string nameLastName = "", bool drawViewed = true, bool refUsed = true,
                        long lastDrawCredit = 0, long currentCredit = 0, long bankCredit = 0,
                        string created = "", string lastUpdate = "", string refCode = "", int status = -1,
                        string name = "", string country = "", 
                        string cashEmail = "", float cashBalance = 0f, float cashConAmt = 0.1f, long cashConTkt = 10000, float cashedoutBalance = 0f, float pendingBalance = 0f) {
            this.charity = charity;
            this.level = level;
            this.userId = userId;
            this.lastName = lastName;
            this.gender = gender;
            // Fields are assigned in a different order from their declarations; each is written
            // exactly once, so the order has no effect.
            this.birthDateType = birthDateType;
            this.city = city;
            this.province = province;
            this.profileImage = profileImage;
            this.birthDate = birthDate;
            this.fbId = fbId;
            this.email = email;
            this.alternativeEmail = alternativeEmail;
            this.currentBooster = currentBooster;
            this.lifetimeCredit = lifetimeCredit;
            this.dailyDealResetTime = dailyDealResetTime;
            this.tutorialViewed = tutorialViewed;
            this.dailyDealViewed = dailyDealViewed;

            this.minLevel = minLevel;
            this.maxLevel = maxLevel;

            this.lastLogin = lastLogin;
            this.nameLastName = nameLastName;
            this.drawViewed = drawViewed;
            this.refUsed = refUsed;
            this.lastDrawCredit = lastDrawCredit;
            this.currentCredit = currentCredit;
            this.bankCredit = bankCredit;
            this.created = created;
            this.lastUpdate = lastUpdate;
            this.refCode = refCode;
            this.status = status;
            this.name = name;
            this.country = country;

            this.cashEmail = cashEmail;
            this.cashBalance = cashBalance;
            this.cashConAmt = cashConAmt;
            this.cashConTkt = cashConTkt;
            this.cashedoutBalance = cashedoutBalance;
            this.pendingBalance = pendingBalance;

        }
        /// <summary>
        /// Only userId is tested, so a profile built through this constructor with default
        /// arguments reports not available until a non-empty userId is supplied.
        /// </summary>
        public bool IsAvaliable() {
            return userId != "";
        }
    };

    /// <summary>
    /// Referral record; the two counts default to -1 to mark them as not yet loaded.
    /// </summary>
    public struct UserRefInfo {
        public string created;
        public string lastUpdate;
        public string userId;
        public string refCode;
        public string personalRefCode;
        public long howManyTickets;
        public long howManyPeople;

        public UserRefInfo(string created = "", string lastUpdate = "",
            string userId = "", string refCode = "", string personalRefCode = "",
            long howManyTickets = -1, long howManyPeople = -1) {
            this.created = created;
            this.lastUpdate = lastUpdate;
            this.userId = userId;
            this.refCode = refCode;
            this.personalRefCode = personalRefCode;
            this.howManyTickets = howManyTickets;
            this.howManyPeople = howManyPeople;
        }
        /// <summary>
        /// Both codes must be non-empty; userId and the counts are not checked, so a record with
        /// codes but -1 counts still counts as available.
        /// </summary>
        public bool IsAvaliable() {
            return (refCode != "" && personalRefCode != "");
        }

    }

    /// <summary>
    /// Daily bonus state; dailyUsed defaults to true and both ints default to -1.
    /// </summary>
    public struct UserDailyInfo {
        public string created;
        public string lastUpdate;
        public string userId;
        public bool dailyUsed;
        public int weeklyMultiplier;
        public int daysFromPreviousBonusUse;

        public UserDailyInfo(string created = "", string lastUpdate = "",
            string userId = "", bool dailyUsed = true,
            int weeklyMultiplier = -1, int daysFromPreviousBonusUse = -1) {
            this.created = created;
            this.lastUpdate = lastUpdate;
            this.userId = userId;
            this.dailyUsed = dailyUsed;
            this.weeklyMultiplier = weeklyMultiplier;
            this.daysFromPreviousBonusUse = daysFromPreviousBonusUse;
        }
        /// <summary>
        /// All three markers must be replaced: for example userId "u", weeklyMultiplier 0 and
        /// daysFromPreviousBonusUse 3 gives true, because 0 is a real value and only -1 means
        /// unset.
        /// </summary>
        public bool IsAvaliable() {
            return userId != "" && weeklyMultiplier != -1 && daysFromPreviousBonusUse != -1;
        }
    }

    /// <summary>
    /// Status flag with two counts that default to -1; unlike the other records it has no
    /// availability check.
    /// </summary>
    public struct CharityStatus {
        public bool status;
        public int totalP;
        public int totalR;

        public CharityStatus(bool status = false, int totalP = -1, int totalR = -1) {
            this.status = status;
            this.totalP = totalP;
            this.totalR = totalR;
        }
    };

    /// <summary>
    /// One event record; credit defaults to -1 and eventId to the string "-1".
    /// </summary>
    public struct GameEvent {
        public string description;
        public long credit;
        public string created;
        public string lastUpdate;
        public string name;

        /// <summary>
        /// Backing field for eventId, kept separate so the setter can substitute a value for null.
        /// </summary>
        string _eventId;
        public string eventId {
            get {
                return _eventId;
            }
            // Assigning null stores "-1", so reads through the property after such an assignment
            // never return null.
            set {
                if (value != null) {
                    _eventId = value;
                } else {
                    _eventId = "-1";
                }
            }
        }

        /// <summary>
        /// The constructor writes the backing field directly and skips the setter, so an explicit
        /// null passed for eventId here is stored as null; only later assignments through the
        /// property replace null with "-1".
        /// </summary>
        public GameEvent(string description = "", long credit = -1, string created = "", string lastUpdate = "", string eventId = "-1", string name = "") {
            this.description = description;
            this.credit = credit;
            this.created = created;
            this.lastUpdate = lastUpdate;
            this.name = name;
            _eventId = eventId;
        }
    }
}
