/*
 * Checks the service data layer from two sides. Contacts, groups, chambers and chamber users are
 * round-tripped through DataContractSerializer, and an entity missing a required member must fail
 * on reading. The Entity Framework context is built from the connection string in the test
 * assembly's config file and checked down to entity-set metadata and generated SQL. RoundTrip
 * writes to memory and reads back with the same serializer and known types. The SQL is read with
 * ToTraceString and not executed.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Torridex.Service.Data;
using Xunit;

namespace Torridex.Tests {
    public class ServiceDataTests {
        static T RoundTrip<T>(T graph, params Type[] known) {
            // The known types are passed because the graph is an object array whose element types
            // are not declared.
            var dcs = new DataContractSerializer(typeof(T), known);
            using (var ms = new MemoryStream()) {
                dcs.WriteObject(ms, graph);
                ms.Position = 0;
                return (T)dcs.ReadObject(ms);
            }
        }

        [Fact]
        public void ContactGroupsAndChambersTravelByDataContract() {
            var shared = Contact.CreateContact(7, 1, "a@b.c", "Ann", 1, new DateTime(2010, 1, 2));
            shared.Status = ContactStatus.Busy;
            // Only the first contact gets an endpoint, so the second must come back with none.
            shared.EndPoint = new IPEndPoint(IPAddress.Loopback, 57200);
            var other = Contact.CreateContact(8, 1, "d@e.f", "Bob", 0, new DateTime(2010, 1, 3));
            var friends = new ContactGroup { Name = "Friends", TotalNumber = 2, Contacts = new ObservableCollection<Contact> { shared, other } };
            var work = new ContactGroup { Name = "Work", Contacts = new ObservableCollection<Contact> { shared } };
            var chamber = ChamberView.CreateChamberView(3, true, 1, 7);
            chamber.Name = "Hall";
            var user = ChamberUserView.CreateChamberUserView(3, 7, "Ann", 1, 2);
            user.Position = Float3.Value(1, 2.5f, -3);
            user.Tag = "local";

            var back = RoundTrip(new object[] { friends, work, chamber, user },
                typeof(ContactGroup), typeof(ChamberView), typeof(ChamberUserView));

            var f = (ContactGroup)back[0];
            var w = (ContactGroup)back[1];
            Assert.Equal(new[] { "Ann", "Bob" }, f.Contacts.Select(c => c.Name));
            Assert.Same(f.Contacts[0], w.Contacts[0]);          // IsReference: one instance again
            Assert.Equal(shared.EndPoint, f.Contacts[0].EndPoint);
            Assert.Null(f.Contacts[1].EndPoint);
            Assert.Equal(ContactStatus.Busy, f.Contacts[0].Status);
            Assert.Equal(new DateTime(2010, 1, 2), f.Contacts[0].PortraitUpdateTime);
            var c2 = (ChamberView)back[2];
            // All four fields are compared at once as a single tuple.
            Assert.Equal((3, "Hall", true, 7), (c2.ID, c2.Name, c2.Recommended, c2.AccountID));
            var u2 = (ChamberUserView)back[3];
            Assert.Equal((1f, 2.5f, -3f), (u2.Position.X, u2.Position.Y, u2.Position.Z));
            Assert.Null(u2.Tag);                                // not a DataMember
        }

        [Fact]
        public void AnEntityMissingARequiredMemberIsRejectedOnReading() {
            // written without its setters, read back through them: EmailAddress may not be null
            var e = Assert.ThrowsAny<Exception>(() => RoundTrip(new Account()));
            while (e.InnerException != null) e = e.InnerException;
            // The innermost exception is the one checked, since the serializer wraps it.
            Assert.IsType<ConstraintException>(e);
        }

        static TorridexEntities OpenOnShippedConfig() {
            // the connection string documented in 005's App.config (copied beside the assembly)
            var config = XDocument.Load(typeof(TorridexEntities).Assembly.Location + ".config");
            // The single "add" element named TorridexEntities supplies the connection string.
            var add = config.Descendants("add").Single(a => (string)a.Attribute("name") == "TorridexEntities");
            return new TorridexEntities((string)add.Attribute("connectionString"));
        }

        [Fact]
        public void TorridexEntitiesOpensOnTheShippedModel() {
            using (var ctx = OpenOnShippedConfig()) {
                Assert.Equal("System.Data.SqlClient.SqlConnection", ((EntityConnection)ctx.Connection).StoreConnection.GetType().FullName);
                // Each ObjectSet property is one entity set, and the model is expected to hold 14
                // of them.
                var sets = typeof(TorridexEntities).GetProperties().Where(p => p.PropertyType.Name == "ObjectSet`1").ToList();
                Assert.Equal(14, sets.Count);
                foreach (var p in sets) {
                    dynamic set = p.GetValue(ctx);
                    var es = (System.Data.Entity.Core.Metadata.Edm.EntitySet)set.EntitySet;
                    Assert.Equal(p.Name, es.Name);
                    // the conceptual type holds each [EdmScalarProperty] with its key flag and nullability
                    var clr = p.PropertyType.GetGenericArguments()[0].GetProperties()
                        .Select(m => (m.Name, a: m.GetCustomAttribute<EdmScalarPropertyAttribute>())).Where(m => m.a != null)
                        .Select(m => $"{m.Name}:{m.a.EntityKeyProperty}:{m.a.IsNullable}").OrderBy(s => s);
                    // Both sides are reduced to sorted "name:key:nullable" strings. A change in
                    // either the CLR attributes or the EDM model then makes the sequences differ.
                    var edm = es.ElementType.Properties
                        .Select(m => $"{m.Name}:{es.ElementType.KeyMembers.Contains(m.Name)}:{m.Nullable}").OrderBy(s => s);
                    Assert.Equal(clr, edm);
                    // Each set's SQL must read from the dbo table of the same name.
                    Assert.EndsWith($"FROM [dbo].[{p.Name}] AS [Extent1]", ((ObjectQuery)set).ToTraceString());
                }
            }
        }

        [Fact]
        public void LinqOverASetGivesTheMappedSql() {
            using (var ctx = OpenOnShippedConfig()) {
                int accountId = 5;
                // The captured local becomes the parameter @p__linq__0, while the literal
                // "Friends" is inlined as N'Friends'.
                var q = ctx.Contact.Where(c => c.AccountID == accountId && c.GroupName == "Friends");
                Assert.Equal(
                    "SELECT \n" + string.Join(", \n", "ID AccountID GroupName Comment EmailAddress Name Sex CountryRegion State City Signature Portrait PortraitUpdateTime"
                        .Split(' ').Select(n => $"    [Extent1].[{n}] AS [{n}]")) + "\n" +
                    "    FROM [dbo].[Contact] AS [Extent1]\n" +
                    "    WHERE ([Extent1].[AccountID] = @p__linq__0) AND (N'Friends' = [Extent1].[GroupName])",
                    ((ObjectQuery)q).ToTraceString().Replace("\r\n", "\n"));
                var key = ctx.CreateEntityKey("ChamberUserView", ChamberUserView.CreateChamberUserView(3, 7, "Ann", 1, 2));
                // The key members must come back in this order.
                Assert.Equal(new[] { "ChamberID", "ID", "Name", "Role", "ChannelID" }, key.EntityKeyValues.Select(k => k.Key));
            }
        }
    }
}
