namespace AteTest
{
    /// <summary>
    /// Sends commands to an instrument and reads its replies.
    /// </summary>
    public interface IVisaCommunication
    {
        void WriteString(string command, bool isErrorcheck = false, int delayinMilisecond = 150, int trial = 1);

        string QueryString(string command, bool isErrorcheck = false, int delayinMilisecond = 100, int trial = 1);
    }
}
