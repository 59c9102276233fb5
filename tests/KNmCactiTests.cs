using System.Runtime.InteropServices;
using KNmCactiBD;
using Xunit;

namespace KNmCactiBD.Tests
{
    public class KNmCactiTests
    {
        [Fact]
        public void ACallBeforeSetAppserverFailsAsComException() {
            Assert.Throws<COMException>(() => new KNmCacti().BuscarFechaServidor());
        }
    }
}
