/*
 * Checks that Credential.GetCurrentUserInfo fills both null ref arguments: the user matches
 * Environment.UserName and the domain is not empty.
 */
using System;
using Xunit;

namespace Logger.Tests
{
    public class CredentialTests
    {
        [Fact]
        public void GetCurrentUserInfo_GivesTheUserAndDomainOfTheSession()
        {
            string user = null;
            string domain = null;
            Credential.GetCurrentUserInfo(ref user, ref domain);
            Assert.Equal(Environment.UserName, user);
            Assert.False(string.IsNullOrEmpty(domain));
        }
    }
}
