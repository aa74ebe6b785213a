/*
 * Turns message codes into the texts shown to users, using a dictionary filled once when the class
 * is first used. GetMsgCodeValue looks a code up and falls back to the code itself, so callers
 * always get printable text. For example, "IPO2" yields "Custodian code already exists.", while an
 * absent code such as "IPO7" comes back as "IPO7".
 */
using System.Collections.Generic;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The texts of the message codes that the business layer shows
    /// </summary>
    public static class MsgManager
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer, so "ipo2" does not match "IPO2".
        /// The same text may sit under several codes, as with IPO5 and WA5.
        /// </summary>
        private static readonly Dictionary<string, string> dictMessages = new Dictionary<string, string>
        {
            { "IPO1", "Record added successfully." },
            { "IPO2", "Custodian code already exists." },
            { "IPO3", "Record updated successfully." },
            { "IPO4", "Record could not be updated." },
            { "IPO5", "No records found." },
            { "IPO6", "Registrar name already exists." },
            { "IPO8", "Error code already exists for this exchange." },
            { "IPO9", "IPO code already exists." },
            { "IPO10", "From date should not be later than to date." },
            { "IPO11", "The transaction could not be completed. Please try again." },
            { "IPO13", "The file could not be exported." },
            { "IPO15", "No depository account found for the client." },
            { "IPO16", "The client details could not be fetched." },
            { "IPO18", "Client not registered." },
            { "IPO19", "PAN is not available for the client." },
            { "IPO23", "Fund allocation failed." },
            { "IPO24", "Insufficient funds." },
            { "IPO26", "Insufficient funds in the IPO product; the shortfall can be allocated from your other products." },
            { "IPO29", "Offer category could not be saved." },
            { "IPO30", "Bid prices of pending orders are updated." },
            { "IPO33", "UCC details not found for the client." },
            { "BOND1", "Bond added successfully." },
            { "BOND3", "Bond updated successfully." },
            { "BOND4", "Bond could not be updated." },
            { "BOND5", "Bond details not found." },
            { "BOND9", "Bond code already exists." },
            { "BOND11", "No bond records found." },
            { "BOND27", "Series category already exists." },
            { "MF7", "Record deleted successfully." },
            { "MF80", "Schedule already exists." },
            { "WA5", "No records found." },
            { "WAMF287", "Record could not be deleted." },
            { "WAMF415", "Schedule time overlaps an existing schedule." }
        };

        #region "Public Methods"
        /// <summary>
        /// Gets the text of a message code; an unknown code comes back as it is
        /// </summary>
        public static string GetMsgCodeValue(string strMsgCode)
        {
            string strText;
            // TryGetValue throws ArgumentNullException for a null code. Any other unknown code,
            // including one in the wrong case, is returned unchanged.
            return dictMessages.TryGetValue(strMsgCode, out strText) ? strText : strMsgCode;
        }
        #endregion
    }
}
