namespace ATV71Dtm.Services.Common.Common.DtmStorage
{
    /// <summary>
    /// Creates an object of the DTM data the first time it is asked for.
    /// </summary>
    public interface IDataParameterLessCreator
    {
        /// <summary>
        /// Creates the object to keep.
        /// </summary>
        object CreateData();
    }
}
