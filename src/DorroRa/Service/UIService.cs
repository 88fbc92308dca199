/*
 * Declares an empty UIService that is reached through its Singleton base.
 */
namespace DorroRa.Service
{
    public class UIService : Singleton<UIService>
    {
        public UIService() : base()
        {
        }
    }
}
