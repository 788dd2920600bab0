/*
 * Drives InvokeParser.Parse as the embedded pages call it and checks both ways out of it: query
 * methods answer through the returnJson reference, and server methods are framed and written by a
 * Net started on a MemoryStream. The Parse helper always passes the same caller name and address,
 * so each test varies only the JSON. Method names match whatever their case, as the
 * GetClientConfig and getclientconfig calls show. The tests change static singletons
 * (LoginAccount.Instance, ClientUti, Manager.m), which is why the class joins the shared
 * collection and restores IsUpdating in a finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using Xunit;

// The embedded pages' calls (window.external.BeginInvoke(json)) as InvokeParser hands them on:
// the query calls answer in returnJson, the server calls go out through Net (a stream in place of the socket).
[Collection("Manager.local_connection_setting")]
public class InvokeParserTests
{
    static string Parse(string json)
    {
        // Starts at null; the unknown-call test expects "" back, so Parse sets the answer even for
        // a method it does not know.
        string returnJson = null;
        InvokeParser.Parse(json, "Help", "about:blank", ref returnJson);
        return returnJson;
    }

    [Fact]
    public void GetClientConfigTellsRuntimeModeAndRememberedPassword()
    {
        LoginAccount.Instance.IsRememberPassword = true;
        Assert.Equal("{\"geny\":\"current\",\"gbuzzLogOn\":\"1\",\"gbuzzApp\":\"fair\",\"hallDir\":\"birmingham\"}",
            Parse("{\"method\":\"GetClientConfig\"}"));

        LoginAccount.Instance.IsRememberPassword = false;
        ClientUti.IsUpdating = true;
        try
        {
            // With the password not remembered and an update running, geny turns to future and
            // gbuzzLogOn to 0; only this prefix is checked.
            Assert.StartsWith("{\"geny\":\"future\",\"gbuzzLogOn\":\"0\"", Parse("{\"method\":\"getclientconfig\"}"));
        }
        finally
        {
            // IsUpdating is static, so it is reset even when the assertion fails; otherwise later
            // tests would see the updating mode.
            ClientUti.IsUpdating = false;
        }
    }

    [Fact]
    public void GetOnlineTimeIsTheTimeSinceSignin()
    {
        // Signed in 1 h 2 min 3 s ago; the last digit of the seconds is left open, so a run that
        // takes a few seconds still passes.
        LoginAccount.Instance.LastTime = DateTime.Now - new TimeSpan(1, 2, 3);
        Assert.StartsWith("01:02:0", Parse("{\"method\":\"getonlinetime\"}"));
    }

    [Fact]
    public void ServerCallsGoOutThroughNet()
    {
        // Net encrypts with this shared key, and the frames below are decrypted with key 0, so the
        // two have to match.
        Manager.m.configuration.SharedKey = 0;
        LoginAccount.Instance.Id = 1001;
        LoginAccount.Instance.NickName = "me";
        var sent = new MemoryStream();
        new Net().Start(sent);

        Assert.Equal("", Parse("{\"method\":\"openchamber\",\"geny\":7}"));
        Parse("{\"method\":\"enterchamber\",\"n\":\"8\"}");
        Parse("{\"method\":\"opencontactprofile\",\"iokdiyr\":\"9\"}");
        Parse("{\"method\":\"addcontactrequest\",\"idj\":\"5\",\"j\":\"bob@example.org\",\"k\":\"Bob\"}");

        var frames = new List<BinaryReader>();
        var reader = new BinaryReader(new MemoryStream(sent.ToArray()));
        // Each frame is a big-endian 4-byte length followed by the DES body; the loop splits the
        // stream into one request per call, in call order.
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            var data = reader.ReadBytes(IPAddress.NetworkToHostOrder(reader.ReadInt32()));
            frames.Add(new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, data))));
        }
        Assert.Equal(4, frames.Count);

        Assert.Equal(MessageCode.RequestEnterChamber, (MessageCode)frames[0].ReadUInt16());
        Assert.Equal(7, frames[0].ReadInt32());

        Assert.Equal(MessageCode.EnterChamber, (MessageCode)frames[1].ReadUInt16());
        Assert.Equal(8, frames[1].ReadInt32());
        // EnterChamber carries the chamber from n, then a second int, 0 here.
        Assert.Equal(0, frames[1].ReadInt32());

        Assert.Equal(MessageCode.GetContactProfile, (MessageCode)frames[2].ReadUInt16());
        Assert.Equal(9, frames[2].ReadInt32());

        Assert.Equal(MessageCode.AddContact, (MessageCode)frames[3].ReadUInt16());
        Assert.Equal((int)AddContactState.Request, frames[3].ReadInt32());
        var request = frames[3].ReadMessage<AddContactData>();
        // The asker comes from LoginAccount (1001, "me") and the answerer from idj and k; j is not
        // read back here.
        Assert.Equal((1001, "me", 5, "Bob"), (request.AskerId, request.AskerName, request.AnswerId, request.AnswerName));
    }

    [Fact]
    public void UnknownCallsAnswerEmptyAndBadArgumentsReachTheCaller()
    {
        Assert.Equal("", Parse("{\"method\":\"nosuchcall\"}"));
        // A non-numeric iokdiyr is not swallowed: the FormatException reaches whoever called
        // Parse.
        Assert.Throws<FormatException>(() => Parse("{\"method\":\"opencontactprofile\",\"iokdiyr\":\"x\"}"));
    }
}
