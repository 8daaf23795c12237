/*
 * An internal callback contract that receives each ad event as three strings: ad type, event name
 * and parameters.
 */
namespace admob
{
    internal interface IAdmobListener
    {
        void onAdmobEvent(string adtype, string eventName, string paramString);
    }
}
