namespace PelveLio
{
    /// <summary>
    /// Controller family found at connect time; it decides where the firmware version is read.
    /// </summary>
    public enum ECONTROLLER
    {
        E_UNKOWN,
        E_COMMON,
        E_MLC,
        E_HPLED,
        E_FPHPLED
    }
}
