/*
 * Flat record of one access-control event. The controller fills it from the SDK alarm structure
 * and stores a copy keyed by door and event type, and lerRFID reads card_no from it.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public class EventInfo
    {
        #region PROPERTIES

        public string ID
        {
            get;
            set;
        }

        public long command
        {
            get;
            set;
        }

        public long login_id
        {
            get;
            set;
        }

        public long port
        {
            get;
            set;
        }

        /// <summary>
        /// Raw bytes copied from the SDK structure; they are not decoded to text.
        /// </summary>
        public byte[] user_id /* info.szUserID */
        {
            get;
            set;
        }

        /// <summary>
        /// In stored records this is compared with the configured CancelaRFIDn values, so the
        /// stored door must be one-based.
        /// </summary>
        public int door
        {
            get;
            set;
        } //nDoor + 1

        public EM_ACCESS_CTL_EVENT_TYPE access_type
        {
            get;
            set;
        }

        public bool status
        {
            get;
            set;
        }

        public long door_status
        {
            get;
            set;
        }

        public EM_ACCESSCTLCARD_TYPE card_type
        {
            get;
            set;
        }

        public EM_ACCESS_DOOROPEN_METHOD door_open_method
        {
            get;
            set;
        }

        /// <summary>
        /// Only records with a non-empty value count as a read. lerRFID strips leading zeros, so
        /// "000123" is reported as "123".
        /// </summary>
        public string card_no
        {
            get;
            set;
        } //szCardNo

        public byte[] password /* info.szPwd */
        {
            get;
            set;
        }

        public int error_code
        {
            get;
            set;
        }

        public int channel_id
        {
            get;
            set;
        }

        public int packet_len
        {
            get;
            set;
        }

        public int packet_num
        {
            get;
            set;
        }

        public int collect_result
        {
            get;
            set;
        }
        #endregion
    }
}
