/*
 * Records the outcome of a check as a tree in which each Result has a sender name, a message, a
 * code and child results. GetLog and GetErrors flatten that tree into indented text. Adding a
 * child pushes the child's code onto its parent.
 */
using System.Collections.Generic;
using System.Text;

namespace ZalneRio
{
    public class Result
    {
        private string sender;
        private string message;
        private List<Result> innerResults;
        private ResultCode code;

        public string Sender { get { return sender; } }

        public string Message { get { return message; } set { message = value; } }

        public List<Result> InnerResults { get { return innerResults; } set { innerResults = value; } }

        /// <summary>
        /// The parent's code is overwritten by the child's, so the last child added decides it;
        /// adding an Error child and then a Successful one leaves the parent Successful.
        /// </summary>
        public void AddInnerResult(Result res)
        {
            innerResults.Add(res);
            Code = res.Code;
        }

        public ResultCode Code { get { return code; } set { code = value; } }

        /// <summary>
        /// A result made with only its sender starts as Successful: checks return it unchanged
        /// to report success.
        /// </summary>
        public Result(object sender)
            : this(sender, string.Empty, ResultCode.Successful)
        {
        }

        public Result(object sender, ResultCode code)
            : this(sender, string.Empty, code)
        {

        }

        /// <summary>
        /// A message given without a code starts as InComplete.
        /// </summary>
        public Result(object sender, string messageText)
            : this(sender, messageText, ResultCode.InComplete)
        {

        }

        public Result(object sender, string messageText, ResultCode code)
        {
            // sender is stored as its ToString text, so a null sender throws
            // NullReferenceException here.
            this.sender = sender.ToString();
            message = messageText;
            innerResults = new List<Result>();
            this.code = code;
        }

        public string GetErrors()
        {
            StringBuilder results = new StringBuilder();
            results.AppendLine(Message);
            getLog(this, results, true, 0);
            return results.ToString();
        }

        public string GetLog()
        {
            StringBuilder results = new StringBuilder();
            results.AppendLine(Message);
            getLog(this, results, false, 0);
            return results.ToString();
        }

        private void getLog(Result message, StringBuilder results, bool onlyErrors, int level)
        {
            foreach (Result m in message.innerResults)
            {
                // When only errors are wanted, a Successful child is skipped together with its
                // whole subtree, even if deeper results failed.
                if ((onlyErrors && m.code != ResultCode.Successful) || !onlyErrors)
                {
                    // Padding to the text length plus level * 3 adds exactly three spaces per
                    // depth. Direct children (level 0) get none and grandchildren get three.
                    results.AppendLine(m.ToString().PadLeft(m.ToString().Length + level * 3, ' '));
                    getLog(m, results, onlyErrors, level + 1);
                }
            }
        }

        public override string ToString()
        {
            string insert = string.Empty;
            if (code == ResultCode.Successful)
                insert = "[+]";
            else if (code == ResultCode.Error)
                insert = "[X]";
            else if (code == ResultCode.InComplete)
                insert = "[!]";
            else if (code == ResultCode.Unknown)
                insert = "";

            // Prefixes [+], [X] or [!] by code and shows the message, falling back to the sender
            // name when the message is null or empty.
            return string.Format("{0}{1}", insert, string.IsNullOrEmpty(message) ? sender : message);
        }
    }
}
