/*
 * Runs a demonstration of an object store over a MySQL connection, where Person subclasses
 * DataSaver and routes each property through GetProperty and SetProperty by name. Run opens the
 * connection, wraps it in a Connection and builds the Person table. It then saves, reloads and
 * updates objects, enumerates the table, makes security domain, user and group calls, and closes
 * the connection last.
 */
using System;
using MySql.Data.MySqlClient;
using ODBCSaver;

namespace Examples
{
    // A class saved to its own table: each property is a column, Partner is a reference to another Person.
    public class Person : DataSaver
    {
        public Person(Connection conn) : base(conn, typeof(Person)) { }
        public Person(Connection conn, string id) : base(conn, typeof(Person), id) { }
        public string Name { get { return (string)GetProperty("Name"); } set { SetProperty("Name", value); } }
        public string Password { get { return (string)GetProperty("Password"); } set { SetProperty("Password", value); } }
        public Person Partner { get { return (Person)GetProperty("Partner"); } set { SetProperty("Partner", value); } }
        /// <summary>
        /// Returns true only for the exact name "Password", so Name and Partner answer false.
        /// </summary>
        public override bool isEncrypt(string name) { return name == "Password"; }
    }

    // Builds the tables, saves, loads and updates objects with a reference between them, lists the
    // table and puts a user in a security group. The argument is a MySql.Data connection string.
    public static class ODBCSaverExample
    {
        public static void Run(string[] args)
        {
            // The connection string is read from args[1], so args needs at least two elements or
            // an IndexOutOfRangeException is thrown.
            MySqlConnection mc = new MySqlConnection(args[1]);
            mc.Open();
            Connection con = new Connection(mc);
            Tables.BuildTables(con, new Type[] { typeof(Person) }, false);

            Person ann = new Person(con);
            ann.Name = @"Ann O'Neil \ Sales";
            ann.Password = "secret";
            ann.SaveProperties();
            Person bob = new Person(con);
            bob.Name = "Bob";
            bob.Partner = ann;
            bob.SaveProperties();
            // Reads ann back by her ID, taken after SaveProperties has run on her.
            Person loaded = new Person(con, ann.ID);
            Console.WriteLine("loaded " + loaded.ID + ": " + loaded.Name + ", password " + loaded.Password);
            loaded.Name = "Ann O'Neil";
            loaded.SaveProperties();
            // Bob is reloaded and his Partner read back as a Person; a null Partner would throw
            // NullReferenceException on Name.
            Console.WriteLine("Bob's partner: " + new Person(con, bob.ID).Partner.Name);

            Table people = new Table(con, typeof(Person));
            Console.WriteLine(people.Count + " people:");
            // foreach casts each element to Person, so an element of another type would throw
            // InvalidCastException.
            foreach (Person p in people)
                Console.WriteLine("  " + p.ID + " " + p.Name);

            SecurityDomain domain = new SecurityDomain(con);
            domain._Name = "Main";
            domain.SaveProperties();
            domain.GenerateStandardGroups();
            SecurityUser user = new SecurityUser(con);
            user._Name = "ann";
            user.SaveProperties();
            // The lookup by name comes after GenerateStandardGroups; a null result would make
            // AddUser throw NullReferenceException.
            SecurityGroup admins = SecurityGroup.GetByName(con, "Administrators");
            admins.AddUser(user);
            Console.WriteLine("ann in Administrators: " + admins.IsUserIn(user) + ", her record: " + domain.GetUserRecord(user));
            // Closed only after every call above that goes through con.
            mc.Close();
        }
    }
}
