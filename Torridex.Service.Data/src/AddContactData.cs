/*
 * Carries one add-contact exchange between two parties. For both the asking side and the answering
 * side it holds an id, a name, a comment and a group name, and it adds a single verify message.
 * Every property passes straight through to its backing field with no checks, so unset strings
 * stay null and unset ids stay 0.
 */
namespace Torridex.Service.Data {

	public class AddContactData {

        private int _askerId;

        private string _askerName;

        private string _askerComment;

        private string _askerGroupName;

        private int _answerId;

        private string _answerName;

        private string _answerComment;

        private string _answerGroupName;

        /// <summary>
        /// Held once for the whole exchange rather than split into asker and answer values like the
        /// other fields.
        /// </summary>
        private string _verifyMessage;

        public int AskerId {
            get { return _askerId; }
            set { _askerId = value; }
        }
        public string AskerName {
            get { return _askerName; }
            set { _askerName = value; }
        }
        public string AskerComment {
            get { return _askerComment; }
            set { _askerComment = value; }
        }
        public string AskerGroupName {
            get { return _askerGroupName; }
            set { _askerGroupName = value; }
        }
        public int AnswerId {
            get { return _answerId; }
            set { _answerId = value; }
        }
        public string AnswerName {
            get { return _answerName; }
            set { _answerName = value; }
        }
        public string AnswerComment {
            get { return _answerComment; }
            set { _answerComment = value; }
        }
        public string AnswerGroupName {
            get { return _answerGroupName; }
            set { _answerGroupName = value; }
        }
        public string VerifyMessage {
            get { return _verifyMessage; }
            set { _verifyMessage = value; }
        }

    }

}
