/*
 * Serializable account profile with id, display name and avatar, user type, binding details and
 * cup count.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class UserInfo
    {
        public int id { get; set; }
        public string nickname { get; set; }
        public string avatarUrl { get; set; }
        public UserType type { get; set; }
        
        /// <summary>
        /// 绑定类型
        /// </summary>
        public UserBindType bindType { get; set; }
        /// <summary>
        /// 绑定者ID
        /// </summary>
        public string bindId { get; set; }
        public int cup { get; set; }
    }
}
