/*
 * Holds one general config entry as a string id with a remark and a string value.
 */
using UnityEngine;

namespace EvroVan.DTO {
    public class CommonConfigDTO {
        public CommonConfigDTO() {
        }

        public string id { get; set; }

        public string remark { get; set; }

        public string value { get; set; }
    }
}
