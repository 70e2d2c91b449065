/*
 * Checks that SerializerManager registers each serializer in the output folder once per command ID
 * it claims. The test loads every WelneTro.UiMessageSerializer assembly, sums
 * SerializeCommandIDs.Length over the non-abstract Serializer types, and compares the sum with the
 * size of a fresh manager's dictionary.
 */
using System;
using System.IO;
using System.Reflection;
using WelneTro.UiMessage;
using Xunit;

namespace Protocol.Tests
{
    public class SerializerRegistrationTests
    {
        /// <summary>
        /// Exposes the count of the protected _dicSerializers, read from a new manager rather than
        /// the shared one.
        /// </summary>
        private class CountingManager : SerializerManager
        {
            public int Count
            {
                get { return _dicSerializers.Count; }
            }
        }

        [Fact]
        public void EveryConfiguredSerializerIsRegisteredUnderEachOfItsIds()
        {
            SerializerManager manager = ProtocolSetup.Manager;
            int expected = 0;
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "WelneTro.UiMessageSerializer*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                {
                    if (typeof(Serializer).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        expected += ((Serializer)Activator.CreateInstance(type)).SerializeCommandIDs.Length;
                    }
                }
            }
            // Exactly seven serializer assemblies are expected, so an extra or missing DLL fails
            // even when the two counts agree.
            Assert.Equal(7, Directory.GetFiles(AppContext.BaseDirectory, "WelneTro.UiMessageSerializer*.dll").Length);
            Assert.Equal(expected, new CountingManager().Count);
        }
    }
}
