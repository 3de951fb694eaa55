/*
 * Holds a SQL script text together with a message; ToString returns the script itself.
 */
namespace PelnoDex.Update.Database.Updaters
{
    public class SqlSimpleScript
    {
        public string Script
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public override string ToString()
        {
            return Script;
        }
    }
}
