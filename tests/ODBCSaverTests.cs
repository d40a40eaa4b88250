using System;
using MySql.Data.MySqlClient;
using ODBCSaver;
using Xunit;

namespace Tests
{
    // A DataSaver class as a program declares one: each property is a column; Secret is encrypted.
    public class SaverCustomer : DataSaver
    {
        public SaverCustomer(Connection conn) : base(conn, typeof(SaverCustomer)) { }
        public SaverCustomer(Connection conn, string id) : base(conn, typeof(SaverCustomer), id) { }
        public string Name { get { return (string)GetProperty("Name"); } set { SetProperty("Name", value); } }
        public int Age { get { return (int)GetProperty("Age"); } set { SetProperty("Age", value); } }
        public string Secret { get { return (string)GetProperty("Secret"); } set { SetProperty("Secret", value); } }
        public SaverCustomer Partner { get { return (SaverCustomer)GetProperty("Partner"); } set { SetProperty("Partner", value); } }
        public override bool isEncrypt(string name) { return name == "Secret"; }
    }

    // Every test starts from freshly built tables in the database SUITE_TEST_DB names (tests/run starts it).
    public class ODBCSaverTests : IDisposable
    {
        readonly MySqlConnection mc = new MySqlConnection(Environment.GetEnvironmentVariable("SUITE_TEST_DB"));
        readonly Connection con;

        public ODBCSaverTests()
        {
            mc.Open();
            con = new Connection(mc);
            Tables.BuildTables(con, new Type[] { typeof(SaverCustomer) }, false);
        }

        public void Dispose() { mc.Close(); }

        SaverCustomer NewCustomer(string name)
        {
            SaverCustomer c = new SaverCustomer(con);
            c.Name = name;
            c.SaveProperties();
            return c;
        }

        [Fact]
        public void BuildTablesCreatesTheClassAndSystemTables()
        {
            var tables = Tables.ListTables(con);
            foreach (string t in new[] { "savercustomer", "systemreferencetable", "securitydomain", "securitygroup", "securityrecord", "securityuser", "systemlogger" })
                Assert.True(tables.ContainsKey(t), t);
            Assert.True(DataSaver.ListColumns(con, "SaverCustomer").ContainsKey("Partner"));
        }

        [Fact]
        public void SaveLoadAndUpdateKeepQuotesAndBackslashes()
        {
            SaverCustomer c = NewCustomer(@"O'Neil \ C:\temp");
            c.Age = 42;
            c.SaveProperties();
            SaverCustomer loaded = new SaverCustomer(con, c.ID);
            Assert.Equal(@"O'Neil \ C:\temp", loaded.Name);
            Assert.Equal(42, loaded.Age);
            loaded.Name = "it's \\n";
            loaded.SaveProperties();
            Assert.Equal("it's \\n", new SaverCustomer(con, c.ID).Name);
        }

        [Fact]
        public void ReferencesBetweenObjects()
        {
            SaverCustomer a = NewCustomer("a"), b = NewCustomer("b"), c = NewCustomer("c");
            c.Partner = a;
            c.SaveProperties();
            c.Partner = b;
            c.SaveProperties();
            Assert.Equal("b", new SaverCustomer(con, c.ID).Partner.Name);
            Assert.Equal(1, c.ReferencesFromMe().Count);
            c.SetReference(a, "friends");
            Assert.True(c.ExistsReference(a, "friends"));
            Assert.False(c.ExistsReference(b, "friends"));
            Assert.Equal(c.ID, ((SaverCustomer)a.ReferencesToMe(typeof(SaverCustomer), "friends").GetFirst()).ID);
        }

        [Fact]
        public void SecurityDomainWithGroupsAndUsers()
        {
            SecurityDomain domain = new SecurityDomain(con);
            domain._Name = "Main";
            domain.root = true;
            domain.SaveProperties();
            domain.GenerateStandardGroups();
            SecurityUser user = new SecurityUser(con);
            user._Name = "ann";
            user._password = "pw";
            user._superuser = false;
            user.SaveProperties();
            SecurityGroup users = SecurityGroup.GetByName(con, "Users");
            Assert.False(users.IsUserIn(user));
            Assert.Null(domain.GetUserRecord(user));
            SecurityGroup.GetByName(con, "Everyone").AddUser(user);
            users.AddUser(user);
            Assert.True(users.IsUserIn(user));
            // A group that is not Everyone wins; no user at all gets the Everyone record.
            Assert.Equal("Users", domain.GetUserRecord(user).ToString());
            Assert.True(domain.GetUserRecord(null).everyOne);
            Assert.True(domain.GetGroupRecord(SecurityGroup.GetByName(con, "Administrators")).SuperAdmin);
            // A user's own record is found before any group's.
            SecurityUser bob = new SecurityUser(con);
            bob._Name = "bob";
            bob.SaveProperties();
            domain.SetUser(bob, 0, 0, false, false);
            users.AddUser(bob);
            Assert.Equal("bob", domain.GetUserRecord(bob).ToString());
            // ann has no record of her own: removing her keeps the Users record, setting her adds hers.
            int mask = domain.GetGroupRecord(users).Mask;
            domain.RemoveUser(user);
            Assert.NotNull(domain.GetGroupRecord(users));
            domain.SetUser(user, 0, 0, true, false);
            Assert.Equal(mask, domain.GetGroupRecord(users).Mask);
            Assert.True(domain.GetUserRecord(user).SuperAdmin);
            Assert.Equal("ann", domain.GetUserRecord(user).ToString());
        }

        [Fact]
        public void EncryptedPropertyRoundTrip()
        {
            SaverCustomer c = new SaverCustomer(con);
            c.Secret = "my secret";
            c.SaveProperties();
            var raw = new MySqlCommand("SELECT Secret FROM SaverCustomer WHERE ID=@id", mc);
            raw.Parameters.AddWithValue("@id", c.ID);
            Assert.NotEqual("my secret", (string)raw.ExecuteScalar());
            Assert.Equal("my secret", new SaverCustomer(con, c.ID).Secret);
        }

        [Fact]
        public void TableCursorEnumeratesCountsAndDeletes()
        {
            SaverCustomer a = NewCustomer("a"), b = NewCustomer("b");
            Table t = new Table(con, typeof(SaverCustomer));
            Assert.Equal(2, t.Count);
            Assert.Equal(a.ID, t.GetFirst().ID);
            string names = "";
            foreach (SaverCustomer c in t)
                names += c.Name;
            Assert.Equal("ab", names);
            // An object another one refers to is not deleted.
            b.Partner = a;
            b.SaveProperties();
            Assert.Throws<Exception>(() => t.DeleteObject(a));
            t.DeleteObject(b);
            Assert.Equal(1, new Table(con, typeof(SaverCustomer)).Count);
            Assert.Equal(0, new Table(con, typeof(SystemReferenceTable)).Count);
        }
    }
}
