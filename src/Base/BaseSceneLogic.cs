namespace Base
{
    /// <summary>
    /// The logic of the loaded scene; the last one woken is the instance.
    /// </summary>
    public class BaseSceneLogic : BaseMonoBehaviour
    {
        public static BaseSceneLogic instance;

        protected virtual void Awake()
        {
            instance = this;
        }
    }
}
