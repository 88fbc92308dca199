/*
 * Gamebase enums for toast length, network type, alert style and alert button.
 */
namespace Toast.Gamebase
{
    public enum GamebaseUIToastType
    {
        TOAST_LENGTH_SHORT,
        TOAST_LENGTH_LONG
    }

    public enum GamebaseNetworkType
    {
        /// <summary>
        /// TYPE_NOT is set to -1, so the members after it count on from there: TYPE_MOBILE is 0,
        /// TYPE_WIFI is 1 and TYPE_ANY is 2.
        /// </summary>
        TYPE_NOT = -1,
        TYPE_MOBILE,
        TYPE_WIFI,
        TYPE_ANY
    }


    public enum GamebaseUtilAlertType
    {
        ALERT_OK,
        ALERT_OKCANCEL
    }

    public enum GamebaseUtilAlertButtonID
    {
        BUTTON_ONE,
        BUTTON_TWO
    }
}
