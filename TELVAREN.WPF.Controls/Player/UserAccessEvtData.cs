namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Plain data pairing a user ID with an on/off flag; neither value is checked.
    /// </summary>
    public class UserAccessEvtData
    {
        public string UserID { get; set; }

        public bool Enabled { get; set; }
    }
}
