using System;
using MySql.Data.MySqlClient;
using ODBCSaver;
using Xunit;

namespace Tests
{
    // A DataSaver class as a program declares one: each property is a column; Secret is encrypted.
    public class Customer : DataSaver
    {
        public Customer(Connection conn) : base(conn, typeof(Customer)) { }
        public Customer(Connection conn, string id) : base(conn, typeof(Customer), id) { }
        public string Name { get { return (string)GetProperty("Name"); } set { SetProperty("Name", value); } }
        public int Age { get { return (int)GetProperty("Age"); } set { SetProperty("Age", value); } }
        public string Secret { get { return (string)GetProperty("Secret"); } set { SetProperty("Secret", value); } }
        public Customer Partner { get { return (Customer)GetProperty("Partner"); } set { SetProperty("Partner", value); } }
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
            Tables.BuildTables(con, new Type[] { typeof(Customer) }, false);
        }

        public void Dispose() { mc.Close(); }

        Customer NewCustomer(string name)
        {
            Customer c = new Customer(con);
            c.Name = name;
            c.SaveProperties();
            return c;
        }

        [Fact]
        public void BuildTablesCreatesTheClassAndSystemTables()
        {
            var tables = Tables.ListTables(con);
            foreach (string t in new[] { "customer", "systemreferencetable", "securitydomain", "securitygroup", "securityrecord", "securityuser", "systemlogger" })
                Assert.True(tables.ContainsKey(t), t);
            Assert.True(DataSaver.ListColumns(con, "Customer").ContainsKey("Partner"));
        }

        [Fact]
        public void SaveLoadAndUpdateKeepQuotesAndBackslashes()
        {
            Customer c = NewCustomer(@"O'Neil \ C:\temp");
            c.Age = 42;
            c.SaveProperties();
            Customer loaded = new Customer(con, c.ID);
            Assert.Equal(@"O'Neil \ C:\temp", loaded.Name);
            Assert.Equal(42, loaded.Age);
            loaded.Name = "it's \\n";
            loaded.SaveProperties();
            Assert.Equal("it's \\n", new Customer(con, c.ID).Name);
        }

        [Fact]
        public void ReferencesBetweenObjects()
        {
            Customer a = NewCustomer("a"), b = NewCustomer("b"), c = NewCustomer("c");
            c.Partner = a;
            c.SaveProperties();
            c.Partner = b;
            c.SaveProperties();
            Assert.Equal("b", new Customer(con, c.ID).Partner.Name);
            Assert.Equal(1, c.ReferencesFromMe().Count);
            c.SetReference(a, "friends");
            Assert.True(c.ExistsReference(a, "friends"));
            Assert.False(c.ExistsReference(b, "friends"));
            Assert.Equal(c.ID, ((Customer)a.ReferencesToMe(typeof(Customer), "friends").GetFirst()).ID);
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
        }

        [Fact]
        public void EncryptedPropertyRoundTrip()
        {
            Customer c = new Customer(con);
            c.Secret = "my secret";
            c.SaveProperties();
            var raw = new MySqlCommand("SELECT Secret FROM Customer WHERE ID=@id", mc);
            raw.Parameters.AddWithValue("@id", c.ID);
            Assert.NotEqual("my secret", (string)raw.ExecuteScalar());
            Assert.Equal("my secret", new Customer(con, c.ID).Secret);
        }

        [Fact]
        public void TableCursorEnumeratesCountsAndDeletes()
        {
            Customer a = NewCustomer("a"), b = NewCustomer("b");
            Table t = new Table(con, typeof(Customer));
            Assert.Equal(2, t.Count);
            Assert.Equal(a.ID, t.GetFirst().ID);
            string names = "";
            foreach (Customer c in t)
                names += c.Name;
            Assert.Equal("ab", names);
            // An object another one refers to is not deleted.
            b.Partner = a;
            b.SaveProperties();
            Assert.Throws<Exception>(() => t.DeleteObject(a));
            t.DeleteObject(b);
            Assert.Equal(1, new Table(con, typeof(Customer)).Count);
            Assert.Equal(0, new Table(con, typeof(SystemReferenceTable)).Count);
        }
    }
}
