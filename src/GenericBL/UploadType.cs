namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The kinds of master upload that ImportExport.SaveUploadedData takes (the identifier is the number as text)
    /// </summary>
    public enum UploadType
    {
        /// <summary>Exchange error codes: exchange id, error code, description</summary>
        UploadErrorCode = 1,
        /// <summary>Location (city) to bank mapping: Bank Code, City Code, Mapping Type, Status</summary>
        UploadLocationBankMapping = 2
    }
}
