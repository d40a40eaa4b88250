/*
 * Runs the saver layer against a live MySQL database, building the tables for SaverCustomer and
 * SaverFactory before each test. xUnit makes a new instance for each test, so the constructor and
 * Dispose run once per test. Tests create an object, write it with SaveProperties and read it back
 * by constructing again with its ID. They then check columns, references, security records and
 * table cursors. Some tests run raw MySqlCommand on the same open connection, either to see what
 * is really stored or to drop a table.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using MySql.Data.MySqlClient;
using ODBCSaver;
using Xunit;

namespace Tests
{
    // A DataSaver class as a program declares one: each property is a column; Secret is encrypted, Joined is a datetime column.
    public class SaverCustomer : DataSaver
    {
        /// <summary>
        /// Builds an object with no ID; the tests read c.ID only after SaveProperties.
        /// </summary>
        public SaverCustomer(Connection conn) : base(conn, typeof(SaverCustomer)) { }
        /// <summary>
        /// Loads the row with this ID, which is how every test reads back what an earlier save
        /// wrote.
        /// </summary>
        public SaverCustomer(Connection conn, string id) : base(conn, typeof(SaverCustomer), id) { }
        /// <summary>
        /// Each property is keyed by its own name in GetProperty and SetProperty, and the getter's
        /// cast means a loaded value must already have the property's type.
        /// </summary>
        public string Name { get { return (string)GetProperty("Name"); } set { SetProperty("Name", value); } }
        public int Age { get { return (int)GetProperty("Age"); } set { SetProperty("Age", value); } }
        public string Secret { get { return (string)GetProperty("Secret"); } set { SetProperty("Secret", value); } }
        /// <summary>
        /// A property whose type is another saver class, so it is stored as a reference;
        /// ReferencesBetweenObjects and the cursor delete test rely on this.
        /// </summary>
        public SaverCustomer Partner { get { return (SaverCustomer)GetProperty("Partner"); } set { SetProperty("Partner", value); } }
        public double Balance { get { return (double)GetProperty("Balance"); } set { SetProperty("Balance", value); } }
        public DateTime Joined { get { return (DateTime)GetProperty("Joined"); } set { SetProperty("Joined", value); } }
        /// <summary>
        /// Only Secret is encrypted; EncryptedPropertyRoundTrip reads the raw column to see that
        /// the stored text differs.
        /// </summary>
        public override bool isEncrypt(string name) { return name == "Secret"; }
        /// <summary>
        /// Joined gets the dialect's datetime column type and every other name keeps the base
        /// length, so the culture test can round-trip a DateTime.
        /// </summary>
        public override string GetLengthOfString(string name) { return name == "Joined" ? Dialect.datetime : base.GetLengthOfString(name); }
    }

    // A DataSaver that is its own IType and builds its objects itself.
    public class SaverFactory : DataSaver, IType
    {
        public SaverFactory(Connection conn) : base(conn, typeof(SaverFactory)) { }
        public SaverFactory(Connection conn, string id) : base(conn, typeof(SaverFactory), id) { }
        public string Name { get { return (string)GetProperty("Name"); } set { SetProperty("Name", value); } }
        public MethodInfo[] GetMethods() { return GetType().GetMethods(); }
        public string GetTableName() { return GetTableName(GetType()); }
        /// <summary>
        /// Both GetClass overloads build this same class, so a reference at either end can be
        /// turned back into a SaverFactory.
        /// </summary>
        public DataSaver GetClass(Connection c) { return new SaverFactory(c); }
        public DataSaver GetClass(Connection c, string id) { return new SaverFactory(c, id); }
    }

    // Every test starts from freshly built tables in the database SUITE_TEST_DB names (tests/run starts it).
    public class ODBCSaverTests : IDisposable
    {
        /// <summary>
        /// The connection string comes from the environment, so the tests fail in the constructor
        /// when SUITE_TEST_DB is unset or unreachable.
        /// </summary>
        readonly MySqlConnection mc = new MySqlConnection(Environment.GetEnvironmentVariable("SUITE_TEST_DB"));
        readonly Connection con;

        public ODBCSaverTests()
        {
            mc.Open();
            con = new Connection(mc);
            // Passes false as the last flag; BuildTablesWithAlterCreatesAMissingSystemTable passes
            // true after dropping a table.
            Tables.BuildTables(con, new Type[] { typeof(SaverCustomer), typeof(SaverFactory) }, false);
        }

        public void Dispose() { mc.Close(); }

        /// <summary>
        /// Saves at once, so the returned object has an ID and a row that other objects can refer
        /// to.
        /// </summary>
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
            // The keys are the lower-case table names, as the checked names show, and they include
            // the system tables as well as the class table.
            var tables = Tables.ListTables(con);
            foreach (string t in new[] { "savercustomer", "systemreferencetable", "securitydomain", "securitygroup", "securityrecord", "securityuser", "systemlogger" })
                Assert.True(tables.ContainsKey(t), t);
            // ListColumns takes the class name as declared, and the reference property Partner is
            // a column too.
            Assert.True(DataSaver.ListColumns(con, "SaverCustomer").ContainsKey("Partner"));
        }

        [Fact]
        public void SaveLoadAndUpdateKeepQuotesAndBackslashes()
        {
            // The name mixes a single quote and backslashes, which SQL string literals treat
            // specially; the second save and the later update exercise the update path as well.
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
        public void NullColumnsLoadAndNullPropertiesSave()
        {
            // Only Name was set, so Balance is null in the row, and the double getter yields 0.0
            // for it.
            SaverCustomer loaded = new SaverCustomer(con, NewCustomer("n").ID);
            Assert.Equal(0.0, loaded.Balance);
            loaded.LoadProperties();
            Assert.False(loaded.useTableName());
            loaded.Name = null;
            loaded.SaveProperties();
            // A null Name is saved and reads back as the empty string.
            Assert.Equal("", new SaverCustomer(con, loaded.ID).Name);
        }

        [Fact]
        public void DatesAndNumbersUnderACultureWithOtherSeparators()
        {
            CultureInfo was = Thread.CurrentThread.CurrentCulture;
            // This culture formats the decimal separator and dates differently from the invariant
            // form; the finally restores the thread's culture so later tests are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("hu-HU");
            try
            {
                SaverCustomer c = new SaverCustomer(con);
                c.Joined = new DateTime(2020, 1, 2, 10, 20, 30);
                c.Balance = 1.5;
                c.SaveProperties();
                SaverCustomer loaded = new SaverCustomer(con, c.ID);
                Assert.Equal(new DateTime(2020, 1, 2, 10, 20, 30), loaded.Joined);
                Assert.Equal(1.5, loaded.Balance);
            }
            finally { Thread.CurrentThread.CurrentCulture = was; }
        }

        [Fact]
        public void ExtendedPropertyKeepsSpecialCharacters()
        {
            SaverCustomer c = new SaverCustomer(con);
            // The value holds characters that are special in XML, HTML and URL encoding, and no
            // save happens in between.
            c.SetEProperty("note", "a & b <c> \"d\" + e");
            Assert.Equal("a & b <c> \"d\" + e", c.GetEProperty("note"));
        }

        [Fact]
        public void ReferencesBetweenObjects()
        {
            SaverCustomer a = NewCustomer("a"), b = NewCustomer("b"), c = NewCustomer("c");
            c.Partner = a;
            c.SaveProperties();
            c.Partner = b;
            // The second save replaces the Partner reference instead of adding one, so one
            // reference from c remains.
            c.SaveProperties();
            Assert.Equal("b", new SaverCustomer(con, c.ID).Partner.Name);
            Assert.Equal(1, c.ReferencesFromMe().Count);
            // A named reference is kept apart from property references and is tested by target and
            // name.
            c.SetReference(a, "friends");
            Assert.True(c.ExistsReference(a, "friends"));
            Assert.False(c.ExistsReference(b, "friends"));
            // ReferencesToMe looks from the target side, filtered by class and reference name.
            Assert.Equal(c.ID, ((SaverCustomer)a.ReferencesToMe(typeof(SaverCustomer), "friends").GetFirst()).ID);
            // A class that is its own IType builds the object at either end of a reference.
            SaverFactory f = new SaverFactory(con);
            f.Name = "f";
            f.SaveProperties();
            c.SetReference(f, "made");
            f.SetReference(c, "made");
            Assert.Equal("f", ((SaverFactory)c.ReferencesFromMe(typeof(SaverFactory), "made").GetFirst()).Name);
            Assert.Equal("f", ((SaverFactory)c.ReferencesToMe(typeof(SaverFactory), "made").GetFirst()).Name);
        }

        [Fact]
        public void SecurityDomainWithGroupsAndUsers()
        {
            SecurityDomain domain = new SecurityDomain(con);
            domain._Name = "Main";
            domain.root = true;
            domain.SaveProperties();
            // Creates the groups that GetByName finds below: Everyone, Users and Administrators.
            domain.GenerateStandardGroups();
            SecurityUser user = new SecurityUser(con);
            user._Name = "ann";
            user._password = "pw";
            user._superuser = false;
            user.SaveProperties();
            SecurityGroup users = SecurityGroup.GetByName(con, "Users");
            Assert.False(users.IsUserIn(user));
            // Before ann joins any group there is no record for her.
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
            // Gives bob a record of his own before he joins Users.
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
        public void BuildTablesWithAlterCreatesAMissingSystemTable()
        {
            // Dropped with raw SQL, behind the saver's back.
            new MySqlCommand("DROP TABLE SystemLogger", mc).ExecuteNonQuery();
            Tables.BuildTables(con, new Type[] { typeof(SaverCustomer) }, true);
            Assert.True(Tables.ListTables(con).ContainsKey("systemlogger"));
        }

        [Fact]
        public void EncryptedPropertyRoundTrip()
        {
            SaverCustomer c = new SaverCustomer(con);
            c.Secret = "my secret";
            c.SaveProperties();
            // A parameterised raw read of the stored column, bypassing decryption.
            var raw = new MySqlCommand("SELECT Secret FROM SaverCustomer WHERE ID=@id", mc);
            raw.Parameters.AddWithValue("@id", c.ID);
            Assert.NotEqual("my secret", (string)raw.ExecuteScalar());
            Assert.Equal("my secret", new SaverCustomer(con, c.ID).Secret);
        }

        [Fact]
        public void TableCursorEnumeratesCountsAndDeletes()
        {
            SaverCustomer a = NewCustomer("a"), b = NewCustomer("b");
            // In this test, the cursor's Count, GetFirst and enumeration all follow creation
            // order: a, then b.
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
            // b's Partner refers to a, so deleting a throws.
            Assert.Throws<Exception>(() => t.DeleteObject(a));
            t.DeleteObject(b);
            Assert.Equal(1, new Table(con, typeof(SaverCustomer)).Count);
            // Deleting b also removed its reference rows, leaving SystemReferenceTable empty.
            Assert.Equal(0, new Table(con, typeof(SystemReferenceTable)).Count);
        }
    }
}
