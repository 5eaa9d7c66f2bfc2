/*
 * Holds an access key and a device advertising id as component fields, both empty by default.
 */
using Evvezo.ACM;
using UnityEngine;

namespace Evvezo.ACM
{
    public class ConfigData :  MonoBehaviour
    {
        public string access_key = string.Empty;

        public string device_advertising_id = string.Empty;
        
    }
}
