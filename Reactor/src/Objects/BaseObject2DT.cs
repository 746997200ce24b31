namespace Reactor.Objects
{
    /// <summary>
    /// Enables an easy fetch method that invokes a pooling manager to return a recycled object. This class is 2D Positioning Based
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseObject2DT<T> : BaseObject2D where T : new()
    {
        private static FreeList<T> objectPool; 
        public static T Get()
        {
            if (objectPool == null)
                objectPool = new FreeList<T>();
            return objectPool.Get();
        }

        public static void Recycle(T ob)
        {
            if (objectPool == null)
                objectPool = new FreeList<T>();
            objectPool.Insert(ob);
        }
    }
}
