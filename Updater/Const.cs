/*
 * Title, name and local version number that server versions must exceed.
 */
namespace Updater
{
    public class Const
    {
        public const string APP_TITLE = "つなぐクラウド";
        public const string APP_NAME = "279Cloud";
        public const int VERSION = 100;
    }
}
