/*
 * Exposes the Lync client and automation objects, whether a user is signed in and who that user
 * is, plus events raised on user sign-in and sign-out.
 */
using System;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Extensibility;

namespace TelraRio.LyncIntegration.Core
{
    public interface ILyncProxy
    {
        bool IsSignedIn { get; }

        String SignedInLyncUser { get; }

        LyncClient GetLyncClient();

        Automation GetLyncAutomation();

        event EventHandler UserSignIn;

        event EventHandler UserSignOut;
    }
}
