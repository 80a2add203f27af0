namespace JSONServerDemo
{
    /// <summary>
    /// JSON type that AddParameters converts a parameter's text value to.
    /// </summary>
    public enum JSONOBJECTTYPES
    {
        NULL,
        INT,
        DOUBLE,
        BOOL,
        STRING
    }

    /// <summary>
    /// Button states set by TestStartedGUIUpdate.
    /// </summary>
    public enum UICONTROLS
    {
        START,
        STOP,
        PAUSE,
        UNPAUSE,
        DISABLE
    }

    /// <summary>
    /// One entry of a request's params object: its name, its value as text and the type to send it as.
    /// </summary>
    public class JsonParameter
    {
        public string sName;
        public string sValue;
        public JSONOBJECTTYPES eType;

        public JsonParameter(string sName, string sValue, JSONOBJECTTYPES eType)
        {
            this.sName = sName;
            this.sValue = sValue;
            this.eType = eType;
        }
    }
}
