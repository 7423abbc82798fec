/*
 * Shapes of the server's JSON replies. BaseResult<T> is the common envelope holding a result code,
 * a message and a payload. The other classes are payload types for login, token check, ranking
 * list and season queries.
 */
using EvroVan.Model;
using System.Collections.Generic;

namespace EvroVan.Manager.Http.Result {
    public class BaseResult<T> {
        public ResultCode code { get; set; }
        public string msg { get; set; }
        public T data { get; set; }
    }

    public class ElvinexLoginResult {
        public bool newUser { get; set; }
        public string token { get; set; }
        public UserInfo user { get; set; }
    }

    public class CheckTokenResult {
        public bool tokenValid { get; set; }
        public bool tokenRefreshed { get; set; }
        public string newToken { get; set; }
    }

    public class RankListResult {
        public int total { get; set; }
        public List<Ranking> list { get; set; }
        /// <summary>
        /// Unlike the other members, this is a plain field with an initial value of 0.
        /// </summary>
        public int ranking = 0;
    }

    public class CurrentSeasonResult {
        public Season currentSeason { get; set; }
        public Season prevSeason { get; set; }
    }
}
