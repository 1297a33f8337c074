/*
 * Pairs an attachment's file name with its file id; both are plain strings with no checks and may
 * be null.
 */
namespace CalleTec.Model
{
    public class QualificationAttachment
    {
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public string FileId
        {
            get { return fileId; }
            set { fileId = value; }
        }

        #region Backing Fields
        private string fileName;
        private string fileId;
        #endregion
    }
}
