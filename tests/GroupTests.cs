/*
 * Drives group management through the site as admin: creating, renaming, moving devices in and
 * out, setting credentials and contacts, and deleting. Each test makes its groups under fresh
 * random names from NewName, so names don't clash with groups left by earlier runs or other tests
 * on the shared site. Create posts the new group and then finds its id by name in the group list,
 * which the other requests need. Rows and Tags read the JSON rows of a list action, and Tags takes
 * each row's service tag. Tests that move devices into a group either move them back or delete the
 * group, which returns its devices to the ungrouped list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    [Collection("Site")]
    public class GroupTests
    {
        private readonly SiteFixture site;

        public GroupTests(SiteFixture site)
        {
            this.site = site;
        }

        private static string NewName()
        {
            // Six hex digits of a new Guid, giving names such as "Lab 3f9a1c".
            return "Lab " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>Creates a group and answers its id.</summary>
        private string Create(string name)
        {
            Assert.Equal("Success", site.Post("/Group/SaveGroupDetails", "groupName", name, "description", ""));
            // Single fails the test if the name is missing or appears twice; ToString lets the id
            // be compared and posted as text whatever number type the serializer gave.
            return Rows("/Group/GetAllGroupDetails").Single(g => (string)g["GroupName"] == name)["GroupId"].ToString();
        }

        private IEnumerable<Dictionary<string, object>> Rows(string path)
        {
            var rows = (object[])site.Json("admin", path)["rows"];
            // JavaScriptSerializer reads each JSON object as a Dictionary<string, object>, so the
            // cast holds for every row.
            return rows.Cast<Dictionary<string, object>>();
        }

        private IEnumerable<string> Tags(string path)
        {
            return Rows(path).Select(d => (string)d["ServiceTag"]);
        }

        [Fact]
        public void GroupsAreCreatedAndATakenNameIsRefused()
        {
            string first = NewName(), second = NewName();
            Create(first);
            Create(second);

            // The name check ignores case: the first name in capitals is refused.
            Assert.Equal("Failure|A group with this name already exists.", site.Post("/Group/SaveGroupDetails", "groupName", first.ToUpper(), "description", "again"));
            Assert.Contains("<h1>Groups</h1>", site.Text("admin", "/Group/Index"));
            // Exactly two, so the refused save added no group.
            Assert.Equal(2, Rows("/Group/GetAllGroupDetails").Count(g => (string)g["GroupName"] == first || (string)g["GroupName"] == second));
        }

        [Fact]
        public void GroupIsRenamedUnlessTheNameIsTaken()
        {
            string taken = NewName(), renamed = NewName();
            Create(taken);
            string id = Create(NewName());

            // Renaming to the name of another group is refused like a duplicate on creation.
            Assert.Equal("Failure|A group with this name already exists.", site.Post("/Group/UpdateGroupDetails", "groupId", id, "groupName", taken, "description", ""));
            Assert.Equal("Success", site.Post("/Group/UpdateGroupDetails", "groupId", id, "groupName", renamed, "description", "second floor"));
            // EditGroup fills its form from the query string, here the new name and the
            // description.
            Assert.Contains("value=\"second floor\"", site.Text("admin", "/Group/EditGroup?groupId=" + id + "&groupName=" + renamed + "&groupDesc=second%20floor"));
            Assert.Equal("second floor", Rows("/Group/GetAllGroupDetails").Single(g => (string)g["GroupName"] == renamed)["Description"]);
        }

        [Fact]
        public void DevicesMoveIntoAGroupAndBack()
        {
            string id = Create(NewName());

            // rightGridData lists the devices to hold in the group and leftGridData those outside
            // it, split by |.
            Assert.Equal("Success", site.Post("/Group/ManageDevicesForGroup", "groupId", id, "rightGridData", "XYZ9876|ABC1234", "leftGridData", "LNX4567|SWT1122"));
            Assert.Equal(new[] { "ABC1234", "XYZ9876" }, Tags("/Group/GetGroupedDevices?groupId=" + id).OrderBy(t => t));
            Assert.Equal(new[] { "LNX4567", "SWT1122" }, Tags("/Group/GetUngroupedDevices").OrderBy(t => t));
            // The group list shows the group holding two devices.
            Assert.Contains("<td>2</td>", site.Text("admin", "/Group/GroupDetails"));

            // An empty right side empties the group, leaving all four devices ungrouped.
            Assert.Equal("Success", site.Post("/Group/ManageDevicesForGroup", "groupId", id, "rightGridData", "", "leftGridData", "XYZ9876|ABC1234|LNX4567|SWT1122"));
            Assert.Empty(Tags("/Group/GetGroupedDevices?groupId=" + id));
            Assert.Equal(4, Tags("/Group/GetUngroupedDevices").Count());
        }

        [Fact]
        public void CredentialsAndContactsAreReadBackOnReopening()
        {
            string name = NewName();
            string id = Create(name);
            site.Post("/Group/ManageDevicesForGroup", "groupId", id, "rightGridData", "XYZ9876", "leftGridData", "");
            // The first update sets a real password.
            Assert.Equal("Success", site.Post("/Group/UpdateGroupDeviceModelCredentials", "groupId", id, "credType", "WINDOWS", "userName", "CORP\\ops", "password", "pw-1", "enablePassword", "", "communityString", ""));
            // Posting the ten-asterisk mask changes the user name; the device reply still shows a
            // masked password rather than the empty field a reset gives, so the stored password is
            // kept.
            Assert.Equal("Success", site.Post("/Group/UpdateGroupDeviceModelCredentials", "groupId", id, "credType", "WINDOWS", "userName", "CORP\\ops2", "password", "**********", "enablePassword", "", "communityString", ""));

            string credentials = site.Text("admin", "/Group/ManageCredentials?groupId=" + id + "&groupName=" + name);
            Assert.Contains("<td>PowerEdge T440</td><td>WINDOWS</td>", credentials);
            // The page shows one backslash in the user name, while the device reply doubles it.
            Assert.Contains("name=\"userName\" value=\"CORP\\ops2\"", credentials);
            Assert.Equal("Success|PowerEdge T440#WINDOWS#CORP\\\\ops2#**********", site.Text("admin", "/Device/GetDeviceDetails?deviceServiceTag=XYZ9876"));

            // The form is built as name, value pairs; the company name is padded with spaces so
            // the trimmed value can be checked.
            var contact = new List<string> { "groupId", id, "companyName", " Contoso ", "country", "DE", "primaryContactTimeFrom", "8", "primaryMeridianFrom", "AM", "primaryContactTimeTo", "4", "primaryMeridianTo", "PM", "primaryTimezone", "UTC", "primaryFirstName", "Ada" };
            // Each of these fields is posted empty.
            foreach (string field in new[] { "primaryLastName", "secondaryFirstName", "secondaryLastName", "primaryPhone1", "secondaryPhone1", "primaryPhone2", "secondaryPhone2", "primaryEmail", "secondaryEmail", "primaryContactMethod", "secondaryContactMethod", "secondaryContactTimeFrom", "secondaryMeridianFrom", "secondaryContactTimeTo", "secondaryMeridianTo", "secondaryTimezone", "address1", "address2", "address3", "city", "state", "zipcode" })
            {
                contact.AddRange(new[] { field, "" });
            }
            Assert.Equal("Success", site.Post("/Group/UpdateGroupContacts", contact.ToArray()));

            string contacts = site.Text("admin", "/Group/ManageContacts?groupId=" + id + "&groupName=" + name).Replace("\r", "");
            Assert.Contains("name=\"companyName\" value=\"Contoso\"", contacts);
            Assert.Contains("<option value=\"DE\" selected=\"selected\">Germany</option>", contacts);
            // The tempered pattern (?:(?!</select>)[\s\S])* stops the match at the end of this
            // select, so the selected 8 must lie in primaryContactTimeFrom and not in a later
            // list.
            Assert.Matches("name=\"primaryContactTimeFrom\">(?:(?!</select>)[\\s\\S])*<option selected=\"selected\">8</option>", contacts);
            Assert.Matches("name=\"primaryMeridianTo\">(?:(?!</select>)[\\s\\S])*<option selected=\"selected\">PM</option>", contacts);
            // Deleting the group sends XYZ9876 back to the ungrouped devices.
            site.Post("/Group/DeleteGroup", "groupId", id);
        }

        [Fact]
        public void DeletedGroupsDevicesGoBackToTheUngrouped()
        {
            string id = Create(NewName());
            site.Post("/Group/ManageDevicesForGroup", "groupId", id, "rightGridData", "SWT1122", "leftGridData", "");

            Assert.Equal("Success", site.Post("/Group/DeleteGroup", "groupId", id));
            Assert.DoesNotContain(Rows("/Group/GetAllGroupDetails"), g => g["GroupId"].ToString() == id);
            Assert.Contains("SWT1122", Tags("/Group/GetUngroupedDevices"));
            // Deleting id 1 is refused with a bare Failure.
            Assert.Equal("Failure", site.Post("/Group/DeleteGroup", "groupId", "1"));
        }
    }
}
