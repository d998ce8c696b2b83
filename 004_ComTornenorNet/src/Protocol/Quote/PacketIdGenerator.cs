/*
 * Hands out packet ids from one lazily created, process-wide instance. GetInstance uses
 * double-checked locking on the same lock that Generate holds while it increments, so two
 * concurrent Generate calls never return the value of one step.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    public class PacketIdGenerator
    {
        private static volatile PacketIdGenerator instance;

        private static object locked = new object();
        private int id = 50;

        private PacketIdGenerator()
        {
        }

        public static PacketIdGenerator GetInstance()
        {
            if (instance == null)
            {
                lock(locked)
                {
                    if(instance == null)
                    {
                        instance = new PacketIdGenerator();
                    }
                }
            }
            return instance;
        }

        public int Generate()
        {
            int result;
            lock (locked)
            {
                id++;
                // In the default unchecked context, id++ past int.MaxValue wraps to a negative
                // number, and this resets it to 50. Ids otherwise start at 51.
                if (id < 50)
                {
                    id = 50;
                }
                result = id;
            }

            return result;
        }
    }
}
