/*
 * Drives the estimates app on a device phone by text commands through the contacts and projects
 * screens, checking the screen text each step returns. Contacts are searched, edited, added and
 * imported from the phone. A project's sites are created, edited and given contacts. Project users
 * are invited by contact, by user search or by typed details, and an invite is answered after
 * signing in as another account. In the list dumps, letter headers take rows of their own, so row
 * indexes count them.
 */
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>The company's contacts, its projects and their sites, the projects' users and their invites.</summary>
    [Collection("Device")]
    public class ContactsProjectsTests : EstimatesPhone
    {
        /// <summary>
        /// An account that sees no projects but may add one, used at the end of the projects test.
        /// </summary>
        const string Admin = "morgan.hale@estimates.example";
        const string AdminPassword = "admin1234";

        [Fact]
        public void ContactsList_SearchesEditsAddsAndImportsThePhonesContacts()
        {
            using (var phone = SignedIn())
            {
                var screen = Drawer(phone, "Contacts");
                Assert.Contains("tabs: *Contacts | Import Device Contacts", screen);
                // Contacts are grouped under the initial of the last name, with each header on its
                // own row, so the first contact is row 2.
                Assert.Matches(@"1\. N\s+2\. Natarajan, Priya \| Prairie Mutual \| \(217\) 555-0133\s+3\. R\s+4\. Ruiz, Marco \| Sunrise Motors \| \(217\) 555-0122\s+5\. W\s+6\. Whitfield, Dana \| \(217\) 555-0111", screen);
                // The search leaves one header and one contact, which makes two rows.
                Assert.Matches(@"ContactList_List ListView \(2 rows\)\s+1\. R\s+2\. Ruiz, Marco", phone.Run("type ContactList_SearchBoxContainer ruiz"));

                // Typing an empty search restores the whole list before row 2, the first contact,
                // is opened for editing.
                screen = phone.Run("type ContactList_SearchBoxContainer ", "pick ContactList_List 2");
                Assert.StartsWith("[Edit Contact]", screen);
                Assert.Contains("#editContact_firstname FloatLabeledEditText \"Priya\"", screen);
                Assert.Contains("#editContact_contactType Spinner \"Insurance Adjuster\"", screen);
                screen = phone.Run("type editContact_firstname Priyanka", "type editContact_primaryPhone 2175550199", "menu Save");
                // After saving, the list row shows the edited first name and phone.
                Assert.Contains("2. Natarajan, Priyanka | Prairie Mutual | (217) 555-0199", screen);

                screen = phone.Run("menu Add contact", "type editContact_firstname Alex", "type editContact_lastname Baker", "pick editContact_contactType 2",
                    "type editContact_discount 10", "menu Save");
                // The new contact sorts first, under a header of its own, and pushes the others
                // down.
                Assert.Matches(@"1\. B\s+2\. Baker, Alex\s+3\. N", screen);
                // Reopening the new contact shows that its type and discount were kept.
                screen = phone.Run("pick ContactList_List 2");
                Assert.Contains("#editContact_contactType Spinner \"Vehicle Owner\"", screen);
                Assert.Contains("#editContact_discount FloatLabeledEditText \"10\"", screen);

                screen = phone.Run("back", "menu Import Device Contacts");
                Assert.Contains("#listView ListView (7 rows)", screen);
                // Here row 1 is a contact, not a header, so picks 1 and 7 tick the first and the
                // last of the seven.
                screen = phone.Run("pick listView 1", "pick listView 7");
                Assert.Contains("1. [x] Selected | Alvarez, Maria | Alvarez Auto Body", screen);
                // Import returns to the contacts tab with both picked contacts added.
                screen = phone.Run("menu Import");
                Assert.Contains("tabs: *Contacts | Import Device Contacts", screen);
                Assert.Contains("Alvarez, Maria | Alvarez Auto Body", screen);
                Assert.Contains("Watanabe, Kenji | Hailstorm Repair Co.", screen);
                // Worked count: six contacts under five initial-letter headers give the 11 rows.
                Assert.Contains("ContactList_List ListView (11 rows)", screen);
                // The imported contact at row 2 brings its postal address into the billing fields;
                // (?s) lets each .* run across lines.
                Assert.Matches("(?s)#editContact_billing1 FloatLabeledEditText \"418 Cedar Lane\".*#editContact_componentCity FloatLabeledEditText \"Springfield\""
                    + ".*#editContact_componentState FloatLabeledEditText \"IL\".*#editContact_componentZip FloatLabeledEditText \"62704\"", phone.Run("pick ContactList_List 2"));
            }
        }

        [Fact]
        public void Projects_ListSitesUsersAndEstimates_AnInviteAnswered_AndAnAdminsNewProject()
        {
            using (var phone = SignedIn())
            {
                var screen = Drawer(phone, "Projects");
                Assert.Contains("tabs: *Projects | Project Invites", screen);
                Assert.Contains("1. Spring Hail Event | 2 Sites", screen);
                // The signed-in user sees one project with two sites, and no menu entry to add a
                // project.
                Assert.DoesNotContain("Add project", screen);

                screen = phone.Run("pick List 1");
                Assert.StartsWith("[Spring Hail Event] (up)", screen);
                Assert.Matches(@"site_list ListView \(2 rows\)\s+1\. North Lot \| 900 N Grand Ave\s+2\. Sunrise Motors \| 2300 Dirksen Pkwy", screen);
                Assert.Contains("#project_site_users StateButton \"Users\"", screen);
                // Picking a site and then Estimates shows the estimates tied to that project and
                // site.
                screen = phone.Run("pick site_list 1", "tap Estimates");
                Assert.StartsWith("[Estimates]", screen);
                Assert.Contains("19 Ford F-150 | (10001) | Whitfield, Dana | Jordan Reyes | Spring Hail Event, North Lot", screen);
                // Going back from those estimates returns to the project list, not to the site.
                Assert.StartsWith("[Projects]", phone.Run("back"));

                screen = phone.Run("pick List 1", "tap Users");
                Assert.StartsWith("[Spring Hail Event - Project Users]", screen);
                Assert.Contains("menu: Filter | Add", screen);
                Assert.Contains("1. Sam Ortega | RENTAREL Tech | North Lot", screen);
                // Invites a user found by search, giving the second role, the second site ticked
                // and a note.
                phone.Run("menu Add", "tap Search users", "type txt_search_bar sam", "enter txt_search_bar", "wait", "pick lv_user_results 1", "pick DefaultRole 2",
                    "tap Sites", "tap \"selectableSiteCell_checkBox 2\"", "menu Done", "type InviteNotes Please join the Sunrise lot");
                // The save runs inside Mails, whose returned text holds the invite mail the save
                // caused.
                var mails = Mails(() => phone.Run("menu Save"));
                Assert.Contains("[mail to sam.ortega@estimates.example] Jordan Reyes invites you to the project Spring Hail Event.", mails);
                // Send("show") rereads the screen; the new user is listed as pending at the ticked
                // site.
                Assert.Contains("1. Sam Ortega | Sunrise Motors | Pending", phone.Send("show"));

                phone.Run("back", "back", "menu home", "tap Logout");
                // After the logout, the Tech account signs in and finds the invite under Project
                // Invites.
                SignIn(phone, Tech, TechPassword);
                screen = phone.Run("menu home", "tap Projects", "menu Project Invites");
                Assert.Contains("1. Spring Hail Event | Sunrise Motors", screen);
                screen = phone.Run("pick List 1");
                Assert.Contains("#Inviter FloatLabeledEditText \"Jordan Reyes\"", screen);
                Assert.Contains("#InviteMessage FloatLabeledEditText \"Please join the Sunrise lot\"", screen);
                // An invite cannot be saved until it is accepted or rejected.
                Assert.Contains("dialog: Save Failed Please Accept or Reject the invite. [OK]", phone.Run("menu Save"));
                // Once it is accepted with a reply, the invite leaves the list.
                screen = phone.Run("answer OK", "tap Accept", "type ResponseMessage On my way", "menu Save", "menu Project Invites");
                Assert.Contains("#EmptyListMessage TextView \"No invites\"", screen);

                screen = phone.Run("menu Projects", "pick List 1");
                // The account that accepted can neither open Users nor add a site.
                Assert.Contains("#project_site_users StateButton \"Users\" (disabled)", screen);
                Assert.Contains("menu: Add site (disabled)", screen);
                // A user who is not the site's manager or owner gets only its info page: a swipe finds no other page.
                phone.Run("pick site_list 1", "wait");
                // When the pick cannot be done, Send returns refusal text that starts with "cannot
                // pick" instead of a screen.
                Assert.StartsWith("cannot pick viewpager_site_container", phone.Send("pick viewpager_site_container 2"));
                Assert.Contains("#viewpager_site_container ViewPager (page 1 of 1)", phone.Send("wait"));

                phone.Run("back", "back", "menu home", "tap Logout");
                SignIn(phone, Admin, AdminPassword);
                screen = Drawer(phone, "Projects");
                Assert.Contains("#EmptyLabel TextView \"No projects\"", screen);
                // The new project's name is typed in a dialog and saved from it, and the project
                // appears with no sites.
                screen = phone.Run("menu Add project", "type EditText Summer Storm", "answer Save");
                Assert.Contains("1. Summer Storm | 0 Sites", screen);
            }
        }

        [Fact]
        public void Sites_ANewSiteFoundOnTheMap_ItsDetailsHomeEditAndContacts()
        {
            using (var phone = SignedIn())
            {
                Drawer(phone, "Projects");
                // The new site gets a name, a description and the Wholesale type. Typing an
                // address searches the map, and after the wait "show" reads the position the
                // search found.
                var screen = phone.Run("pick List 1", "menu Add site", "type site_name Riverside Tent", "type description Overflow lot", "tap Wholesale",
                    "type search_bar 1200 market st springfield", "wait", "show");
                Assert.StartsWith("[Riverside Tent]", screen);
                Assert.Contains("Map (39.8017, -89.6437)", screen);
                screen = phone.Run("menu Save");
                // After saving, the title carries the site type and the map marks the site with a
                // circle.
                Assert.StartsWith("[Riverside Tent (Wholesale)]", screen);
                Assert.Contains("tabs: *Info | Contacts | Profile", screen);
                Assert.Contains("Map (39.8017, -89.6437; circle at 39.8017, -89.6437)", screen);
                Assert.Contains("#Address TextView \"1200 Market Street, Springfield, IL 62701\"", screen);
                Assert.Contains("#Description TextView \"Overflow lot\"", screen);

                // The wholesale profile fields are saved, with the car price set as a percentage,
                // before the site is reopened for editing.
                screen = phone.Run("menu Profile", "type SiteWholesale_GrossVehiclePriceCar 150", "tap SiteWholesale_GrossVehiclePriceCarTypePercent",
                    "type SiteWholesale_LaborRatesBody 70", "menu save", "menu Info", "menu Edit");
                Assert.StartsWith("[Riverside Tent]", screen);
                // The edit form offers no retail toggle for an existing site.
                Assert.DoesNotContain("toggleRetail", screen);
                // Renaming the site and searching a new address replace the description and
                // address that are shown.
                screen = phone.Run("type site_name Capitol Yard", "type description Fleet overflow", "type search_bar 210 state st springfield", "wait", "menu Save");
                Assert.Contains("#Address TextView \"210 State Street, Springfield, IL 62704\"", screen);
                Assert.Contains("#Description TextView \"Fleet overflow\"", screen);

                // The renamed site is row 3, after the project's two earlier sites, and its
                // profile kept the wholesale values.
                screen = phone.Run("back", "pick site_list 3");
                Assert.StartsWith("[Capitol Yard (Wholesale)]", screen);
                screen = phone.Run("menu Profile");
                Assert.Contains("#SiteWholesale_GrossVehiclePriceCar FloatLabeledEditText \"150\"", screen);
                Assert.Contains("#SiteWholesale_GrossVehiclePriceCarTypePercent ToggleButton \"%\" [x]", screen);
                Assert.Contains("#SiteWholesale_LaborRatesBody FloatLabeledEditText \"70\"", screen);

                // A second site, of the retail type, gets its own profile fields, which show again
                // when it is reopened as row 4.
                screen = phone.Run("back", "menu Add site", "type site_name Dealer Row", "tap Retail", "menu Save", "menu Profile", "type facility_fee 12", "tap Net",
                    "type labor_rates_body 65", "type labor_rates_paint 70", "type pm_rate 30", "menu save", "back", "pick site_list 4", "menu Profile");
                Assert.Contains("#facility_fee FloatLabeledEditText \"12\"", screen);
                Assert.Contains("#net ToggleButton \"Net\" [x]", screen);
                Assert.Contains("#pm_rate FloatLabeledEditText \"30\"", screen);

                screen = phone.Run("menu Contacts");
                Assert.Contains("#txt_content TextView \"No contacts\"", screen);
                screen = phone.Run("menu Add");
                Assert.StartsWith("[Select Contacts]", screen);
                // The selection lists the company contacts with their letter headers, so row 6 is
                // the third contact and row 2 the first.
                Assert.Contains("6. [ ] Selected | Whitfield, Dana", screen);
                // Done and Save store the pick; leaving and reopening the site shows it was kept.
                screen = phone.Run("pick Fragment_SiteContactsSelection_ContactList 2", "menu Done", "menu Save", "back", "pick site_list 4", "menu Contacts");
                Assert.Contains("1. Natarajan, Priya | Insurance Adjuster | (217) 555-0133", screen);
                // Holding a site contact offers Remove in a dialog.
                Assert.Contains("dialog: [Remove]", phone.Run("hold list_site_contact 1"));
                screen = phone.Run("answer Remove", "menu Save", "back", "pick site_list 4", "menu Contacts");
                // Removing the contact and saving leaves the reopened site with no contacts.
                Assert.Contains("#list_site_contact ListView (0 rows)", screen);
            }
        }

        [Fact]
        public void ProjectUsers_InviteAContactOrAServiceUser_ViewOneAndEditItsRoleAndSites()
        {
            using (var phone = SignedIn())
            {
                Drawer(phone, "Projects");
                // Inviting from a contact opens the company's contacts to pick from.
                var screen = phone.Run("pick List 1", "tap Users", "menu Add", "tap Import contact");
                Assert.StartsWith("[Select Contact]", screen);
                // Row 2 is the first contact under its header, and the form fills the name, e-mail
                // and project from it.
                screen = phone.Run("pick contactsList 2");
                Assert.StartsWith("[Project User]", screen);
                Assert.Contains("#FirstName FloatLabeledEditText \"Marco\"", screen);
                Assert.Contains("#Email FloatLabeledEditText \"ap@sunrise-motors.example\"", screen);
                Assert.Contains("#Project FloatLabeledEditText \"Spring Hail Event\"", screen);
                screen = phone.Run("pick DefaultRole 2", "tap Sites", "tap \"selectableSiteCell_checkBox 1\"", "menu Done");
                Assert.Contains("#Sites FloatLabeledEditText \"North Lot\"", screen);
                screen = Mails(() => phone.Run("menu Save"));
                Assert.Contains("[mail to ap@sunrise-motors.example] Jordan Reyes invites you to the project Spring Hail Event.", screen);
                Assert.Contains("2. Marco Ruiz | North Lot | Pending", phone.Send("show"));

                screen = phone.Run("menu Add", "tap Search users", "type txt_search_bar lee", "enter txt_search_bar", "wait");
                Assert.Contains("1. Lee Park | lee.park@estimates.example", screen);
                // The user found by search gets role 14 and the second site.
                screen = phone.Run("pick lv_user_results 1", "pick DefaultRole 14", "tap Sites", "tap \"selectableSiteCell_checkBox 2\"", "menu Done", "menu Save");
                Assert.Contains("2. Lee Park | Sunrise Motors | Pending", screen);

                // Opening an existing user shows their role and the rates they have at each of
                // their sites.
                screen = phone.Run("pick list 1");
                Assert.Contains("menu: Edit", screen);
                Assert.Contains("#NameEdit FloatLabeledEditText \"Sam Ortega\"", screen);
                Assert.Contains("#DefaultRoleEdit FloatLabeledEditText \"RENTAREL Tech\"", screen);
                // Kept as one pattern so the same North Lot rates can be checked before and after
                // the edit.
                const string NorthLotRates = @"North Lot\s+Car Commission % 40\s+SUV Flat Rate \$\s+Van Flat Rate \$\s+Truck Commission % 45";
                Assert.Matches(NorthLotRates, screen);
                screen = phone.Run("menu Edit");
                // An existing user's name is read-only in the edit form.
                Assert.Contains("#FirstName FloatLabeledEditText \"Sam\" [First Name*] (disabled)", screen);
                // Role 14 is the one shown afterwards as ProjectManager; the first site is already
                // ticked, with its rates.
                Assert.Contains("1. [x] Selected | North Lot | [ ] Site manager | 40 | 45", phone.Run("pick DefaultRole 14", "tap Sites"));
                screen = phone.Run("tap \"selectableSiteCell_checkBox 2\"", "menu Done", "menu Save");
                Assert.Contains("#DefaultRoleEdit FloatLabeledEditText \"ProjectManager\"", screen);
                Assert.Contains("#SiteButton FloatLabeledEditText \"North Lot, Sunrise Motors\"", screen);
                // Adding a site and changing the role leave the first site's rates as they were.
                Assert.Matches(NorthLotRates, screen);
            }
        }

        [Fact]
        public void TheFormsRefuse_AContactWithoutAName_AnInviteWithoutEmailOrSite_ASiteWithoutTypeOrName_RetailDetailsWithoutRates()
        {
            using (var phone = SignedIn())
            {
                Drawer(phone, "Contacts");
                // A contact with only a first name is refused: the form stays open and shows a
                // failure toast.
                var screen = phone.Run("menu Add contact", "type editContact_firstname Alex", "menu Save");
                Assert.StartsWith("[Add Contact]", screen);
                Assert.Contains("toast: Save Failed", screen);
                // Clearing the first name of an existing contact is refused the same way.
                screen = phone.Run("back", "pick ContactList_List 2", "type editContact_firstname ", "menu Save");
                Assert.StartsWith("[Edit Contact]", screen);
                Assert.Contains("toast: Save Failed", screen);

                phone.Run("back");
                Drawer(phone, "Projects");
                // Saving an empty invite fails at once.
                screen = phone.Run("pick List 1", "tap Users", "menu Add", "menu Save");
                Assert.Contains("dialog: Invite Failed", screen);
                screen = phone.Run("answer OK", "type FirstName Ana", "type LastName Cole", "tap Sites", "tap \"selectableSiteCell_checkBox 1\"", "menu Done", "menu Save");
                Assert.Contains("dialog: Invite Failed Email is required [OK]", screen);
                // Ticking site 1 again clears the tick set before, so with the e-mail now given,
                // the missing site is what gets reported.
                screen = phone.Run("answer OK", "type Email ana.cole@mail.example", "tap Sites", "tap \"selectableSiteCell_checkBox 1\"", "menu Done", "menu Save");
                Assert.Contains("dialog: Invite Failed At least one site is required. [OK]", screen);

                screen = phone.Run("answer OK", "back", "back", "menu Add site", "menu Save");
                // A site's type is checked before its name.
                Assert.Contains("dialog: Please select a site type [OK]", screen);
                screen = phone.Run("answer OK", "tap Retail", "menu Save");
                Assert.Contains("dialog: You must enter a site name [OK]", screen);
                screen = phone.Run("answer OK", "answer OK", "type site_name Dealer Row", "menu Save", "menu Profile", "menu save");
                // A retail site's profile cannot be saved without its rates.
                Assert.Contains("dialog: Please fill all required fields [OK]", screen);
            }
        }
    }
}
