using Encore.DAL.Interface;
using Encore.DI;
using Encore.Exception.DI;
using Xunit;

namespace Encore.BL.Tests
{
    /// <summary>
    /// The DI container that every facade's Factory resolves its data tier through.
    /// </summary>
    public class DIContextTests
    {
        [Fact]
        public void GetObject_CreatesTheRegisteredTypeAndRefusesAnUnknownName()
        {
            Assert.IsAssignableFrom<IAppConfigDataAccess>(DIContext.GetObject("AppConfigDataAccess"));
            Assert.NotSame(DIContext.GetObject("AppConfigDataAccess"), DIContext.GetObject("AppConfigDataAccess"));
            Assert.Throws<DIException>(() => DIContext.GetObject("NoSuchObject"));
        }
    }
}
