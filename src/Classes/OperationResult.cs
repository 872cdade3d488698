namespace AteTest.Classes
{
    /// <summary>
    /// Outcome of an instrument check; ErrorMessage holds the instrument's reply on error.
    /// </summary>
    public class OperationResult
    {
        public bool IsError { get; set; }
        public string ErrorMessage { get; set; }
    }
}
