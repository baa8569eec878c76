/*
 * Holds a user's three id/name pairs and a card count, and formats them for display. The get*Id
 * methods turn an id of "0" into an empty string. The paired formatters join id and name as "id -
 * name" unless both parts are empty.
 */
namespace MeishiOPDBExport
{
    class User
    {
        /// <summary>
        /// Leaves every string property null and card_count at 0. The get* formatters read Length,
        /// so they throw until the matching id and name are set.
        /// </summary>
        public User() 
        { 
        }
        /// <summary>
        /// Sets card_count to -1 because no count was supplied, so getUserWithCardCount shows
        /// "(-1)" for users built this way.
        /// </summary>
        public User(string kigyou_id, string kigyou_name, string sosiki_id, string sosiki_name, string user_id, string user_name) 
        {
            this.kigyou_id = kigyou_id;
            this.kigyou_name = kigyou_name;
            this.sosiki_id = sosiki_id;
            this.sosiki_name = sosiki_name;
            this.user_id = user_id;
            this.user_name = user_name;
            this.card_count = -1;
        }

        public User(string kigyou_id, string kigyou_name, string sosiki_id, string sosiki_name, string user_id, string user_name, int card_count)
        {
            this.kigyou_id = kigyou_id;
            this.kigyou_name = kigyou_name;
            this.sosiki_id = sosiki_id;
            this.sosiki_name = sosiki_name;
            this.user_id = user_id;
            this.user_name = user_name;
            this.card_count = card_count;
        }

        public string kigyou_id { get; set; }

        public string kigyou_name { get; set; }

        public string sosiki_id { get; set; }

        public string sosiki_name { get; set; }

        public string user_id { get; set; }

        public string user_name { get; set; }

        public int card_count { get; set; }

        /// <summary>
        /// Only the exact string "0" maps to ""; a null id is returned unchanged as null.
        /// </summary>
        public string getKigyouId()
        {
            if (kigyou_id == "0")
            {
                return "";
            }
            else
            {
                return kigyou_id;
            }
        }

        /// <summary>
        /// Returns "" only when both id and name are empty. Otherwise both parts are joined even if
        /// one is blank: id "12" with name "" gives "12 - ". The "0" mapping of getKigyouId is not
        /// applied here, so id "0" with name "X" gives "0 - X".
        /// </summary>
        public string getKigyou()
        {
            if (kigyou_id.Length < 1 && kigyou_name.Length < 1)
            {
                return "";
            }
            else
            {
                return kigyou_id + " - " + kigyou_name;
            }
        }

        public string getSosikiId()
        {
            if (sosiki_id == "0")
            {
                return "";
            }
            else
            {
                return sosiki_id;
            }
        }

        public string getSosiki()
        {
            if (sosiki_id.Length < 1 && sosiki_name.Length < 1)
            {
                return "";
            }
            else
            {
                return sosiki_id + " - " + sosiki_name;
            }
        }

        public string getUserId()
        {
            if (user_id == "0")
            {
                return "";
            }
            else
            {
                return user_id;
            }
        }

        public string getUser()
        {
            if (user_id.Length < 1 && user_name.Length < 1)
            {
                return "";
            }
            else
            {
                return user_id + " - " + user_name;
            }
        }

        /// <summary>
        /// Same rule as getUser with the count in parentheses: id "7", name "A", count 3 gives "7 -
        /// A (3)".
        /// </summary>
        public string getUserWithCardCount()
        {
            if (user_id.Length < 1 && user_name.Length < 1)
            {
                return "";
            }
            else
            {
                return user_id + " - " + user_name + " (" + card_count + ")";
            }
        }

    }
}
