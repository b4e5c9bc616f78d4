/*
 * Turns a tel link into a confirmation question, and adds a per-minute cost note for some German
 * service numbers. Do strips "tel:", dashes, spaces and slashes, checks the cleaned number for the
 * 01803 and 01805 prefixes in both the +49 and 0 forms, and then asks FormatPhoneNumber for a
 * spaced display form. Only "de" gets German text; every other language gets English.
 */
namespace norsaFen.Shared.PhoneNumber
{
    public class Message
    {
        public string CostInfo { get; set; }
        public string Question { get; set; }
    }

    public class Formatter
    {
        public static Message Do(string tel, string language)
        {
            string number = tel.Replace("tel:", "").Replace("-", "").Replace(" ", "").Replace("/","").Trim();

            Message result = new Message();
            // With no matching prefix the cost note stays empty rather than null.
            result.CostInfo = string.Empty;

            // The cost check runs on the cleaned number, so separators inside the prefix still
            // give the note.
            if (number.Contains("+491803") || number.Contains("01803"))
            {
                // Contains rather than a prefix check, so the digits match anywhere in the number.
                if (language == "de")
                {
                    result.CostInfo = "0,09 €/Min. aus dem deutschen Festnetz - max. 0,42 €/Min. aus dem deutschen Mobilfunknetz";
                }
                else
                {
                    result.CostInfo = "0,09 €/Min. from a german landline - max. 0,42 €/Min. via german mobile network";
                }
            }
            else if (number.Contains("+491805") || number.Contains("01805"))
            {
                if (language == "de")
                {
                    result.CostInfo = "0,14 €/Min. aus dem deutschen Festnetz - max. 0,42 €/Min. aus dem deutschen Mobilfunknetz";
                }
                else
                {
                    result.CostInfo = "0,14 €/Min. from a german landline, max. 0,42 €/Min. via german mobile network";
                }
            }

            if (language == "de")
            {
                result.Question = FormatPhoneNumber(number) + " anrufen?";
            }
            else
            {
                result.Question = "Call " + FormatPhoneNumber(number) + "?";
            }
            return result;
        }

        static string FormatPhoneNumber(string number)
        {
            // Replace changes every "+49" in the string, not only a leading one. Example:
            // "+4918031234567" becomes "018031234567" (12 characters), which the 0180 branch
            // splits 4/2/2/rest into "0180 / 31 23 4567".
            number = number.Replace("+49", "0");
            if (number.Length > 9)
            {
                if(number.StartsWith("0180") || number.StartsWith("0800"))
                {
                    number = number.Substring(0, 4) + " / " + number.Substring(4, 2) + " " + number.Substring(6, 2) + " " + number.Substring(8);
                }
            }

            // Example: "0401234567" becomes "040 / 12345 67".
            if (number.StartsWith("040"))
            {
                number = number.Substring(0, 3) + " / " + number.Substring(3, 5) + " " + number.Substring(8);
            }
            return number;
        }
    }
}
