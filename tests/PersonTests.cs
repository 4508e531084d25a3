/*
 * Tests Person against the shared database: adding people with a type and a code, finding them by
 * id or by code, updating them, and the timekeeping sessions opened by Login and closed by Logout.
 * Each new id is read with MAX(id) right after its insert, so these tests depend on the collection
 * running its tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using POS;
using Xunit;

[Collection("database"), CloseMessageBoxes]
public class PersonTests
{
	readonly Database db;
	readonly Person person;

	public PersonTests(Database db)
	{
		this.db = db;
		person = new Person(db.Pos.Datasource);
	}

	[Fact]
	public void PeopleAreAddedFoundAndUpdated()
	{
		DateTime birth = new DateTime(1990, 12, 31);
		// CheckCode answers 0 while no person of that type holds the code and the person's id once
		// one does; the later call with type 1 shows the match also depends on the type.
		Assert.Equal(0, person.CheckCode("C9", 2));
		Assert.True(person.NewPerson(2, "C9", "Lim", "Ben", "S", "Ben", birth, "Cebu", "ben@example.com", "123", "0917"));
		int ben = db.LastId("Person");
		Assert.True(person.NewPerson(2, "C9B", "Tan", "Al", "", "Al", birth, "", "", "", ""));
		int al = db.LastId("Person");
		// The update changes the first name, the nickname and the birthdate, moved back one day,
		// so the assertions below can tell that each field was written.
		Assert.True(person.UpdatePerson(ben, "C9", "Lim", "Benito", "S", "Benny", birth.AddDays(-1), "Cebu", "ben@example.com", "123", "0917"));

		Assert.Equal(ben, person.CheckCode("C9", 2));
		Assert.Equal(0, person.CheckCode("C9", 1));
		DataRow row = person.GetPerson(ben).Rows[0];
		Assert.Equal(new object[] {"Benito", birth.AddDays(-1)}, new[] {row["firstname"], row["birthdate"]});
		Assert.Equal("Benny", person.GetNickname(ben));
		// Looked up by code, GetPerson returns only the id and the nickname.
		Assert.Equal(new object[] {ben, "Benny"}, person.GetPerson("C9").Rows[0].ItemArray);
		List<object> ids = Database.Column(person.GetPersons(2), 0);
		// The range from 0 to ben's index minus one fails both when al is missing, since IndexOf
		// gives -1, and when al is not listed before ben.
		Assert.InRange(ids.IndexOf(al), 0, ids.IndexOf(ben) - 1);
	}

	[Fact]
	public void TimekeepingListsOpenThenClosedSessions()
	{
		int clerk = db.NewPerson(1, "E10");
		DateTime login = DateTime.Today.AddHours(8);
		Assert.True(person.Login(clerk, login, login, login, login));
		int session = db.LastId("Timekeeping");
		Assert.Contains(person.LoggedIn().Rows.Cast<DataRow>(), row => (int)row[0] == session && (string)row[3] == "E10");
		// While the session is still open it is listed by LoggedIn but not by LoadTimekeeping,
		// which shows only closed sessions.
		Assert.Empty(person.LoadTimekeeping(clerk, DateTime.Today, DateTime.Today).Rows);

		Assert.True(person.Logout(session, DateTime.Today.AddHours(17), DateTime.Today));
		Assert.DoesNotContain(person.LoggedIn().Rows.Cast<DataRow>(), row => (int)row[0] == session);
		// A closed session reads back as two date and time-of-day pairs: today at 8:00 in and
		// today at 17:00 out.
		Assert.Equal(new object[] {DateTime.Today, new TimeSpan(8, 0, 0), DateTime.Today, new TimeSpan(17, 0, 0)},
			person.LoadTimekeeping(clerk, DateTime.Today, DateTime.Today).Rows[0].ItemArray);
	}
}
