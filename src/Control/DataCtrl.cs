namespace Control
{
    /// <summary>
    /// A controller that keeps part of the save record; ControlBase implements it.
    /// </summary>
    public interface DataCtrl
    {
        void SaveFuncRecordData();
    }
}
