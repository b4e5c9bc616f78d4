/*
 * Plain data for one contact card; Email stays null for entries that set no mail address.
 */
namespace norsaFen.Droid.Contact
{
    public class ContactInfo
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
