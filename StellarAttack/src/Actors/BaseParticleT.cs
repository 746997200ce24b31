/*
 * Gives each particle type T its own static FreeList pool, because a static field in a generic
 * class exists once per T. Only Get creates the pool, so Recycle must follow a Get.
 */
using Reactor.Objects;

namespace StellarAttack.Actors
{
    public class BaseParticleT<T> : BaseParticle
        where T : new()
    {
        static FreeList<T> objectPool;

        public static T Get()
        {
            if (objectPool == null)
                objectPool = new FreeList<T>();

            return objectPool.Get();
        }

        public static void Recycle(T ob)
        {
            objectPool.Insert(ob);
        }

    }
}
