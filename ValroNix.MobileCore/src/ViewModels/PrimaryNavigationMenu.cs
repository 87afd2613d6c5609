/*
 * Builds the side navigation menu as a list of items whose presence depends on subscription
 * access, looked up once at load. LoadAsync asks the repository about each feature, then fills
 * Items in a fixed order. It stores each item in its matching property and takes its icon from
 * IconPaths by position. Each item's SelectCommand is wired to one of the command properties,
 * which only complete with Unit, so a selection shows up as an execution of that command. Items
 * must exist before LoadAsync runs, and IsInitialized limits the load to one run.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Reactive;
using System.Reactive.Linq;

using ReactiveUI;

using FluentValidation;

using EightBot.BigBang.ViewModel;

using Plugin.Share;
using Plugin.Share.Abstractions;

namespace ValroNix.MobileCore.ViewModels
{
  public class PrimaryNavigationMenu
    : ViewModelBase<PrimaryNavigationMenu>
  {
    /// <summary>
    /// Every title constant except ImportPdfTitle and TechAssignmentsTitle is also passed as the
    /// property name when its menu item property changes, and each matches its property's name.
    /// Editing one of those strings therefore changes the name carried by that change notification.
    /// </summary>
    public const string ContactsTitle = "Contacts";
    public const string EstimatesTitle = "Estimates";
    public const string ImportPdfTitle = "Import PDF";
    public const string ProjectsTitle = "Projects";
    public const string AccountingTitle = "Accounting";
    public const string QuotesTitle = "Quotes";
    public const string TechAssignmentsTitle = "Assign Tech";
    public const string FeedbackTitle = "Feedback";
    public const string SettingsTitle = "Settings";
    public const string AboutTitle = "About";
    public const string LogoutTitle = "Logout";

    /// <summary>
    /// LoadAsync reads these by fixed position, from index 0 for Contacts to 10 for Logout, in the
    /// same order as the title constants. Inserting or reordering an entry shifts the icon of every
    /// later item.
    /// </summary>
    public static readonly IconPath[] IconPaths = new[] {
      new IconPath("RENTAREL_Contacts_White", "rentarel_contacts_white"),
      new IconPath("RENTAREL_Estimates_White", "rentarel_estimates"),
      new IconPath("rentarel_import_pdf", "rentarel_import_pdf"),
      new IconPath("RENTAREL_Projects", "rentarel_projects_white"),
      new IconPath("RENTAREL_Accounting", "rentarel_accounting_white"),
      new IconPath("RENTAREL_Quotes", "rentarel_quotes"),
      new IconPath("RENTAREL_TechAssignment", "rentarel_tech_assignment"),
      new IconPath("RENTAREL_Feedback", "rentarel_feedback"),
      new IconPath("RENTAREL_Settings_White", "rentarel_settings"),
      new IconPath("RENTAREL_About", "rentarel_about"),
      new IconPath("RENTAREL_Logout", "rentarel_logout"),
    };

    /// <summary>
    /// LoadAsync sets this to true at its start. LoadCommand can only execute while it is false,
    /// and LoadAsync returns early once it is true.
    /// </summary>
    private bool _isInitialized;
    [DataMember]
    public bool IsInitialized
    {
      get { return _isInitialized; }
      set { this.RaiseAndSetIfChanged(ref _isInitialized, value); }
    }

    private bool _flyoutMenuEnabled;
    [DataMember]
    public bool FlyoutMenuEnabled
    {
      get { return _flyoutMenuEnabled; }
      set { this.RaiseAndSetIfChanged(ref _flyoutMenuEnabled, value); }
    }

    private PrimaryNavigationMenuItem _contacts;
    [DataMember]
    public PrimaryNavigationMenuItem Contacts
    {
      get { return _contacts; }
      set { this.RaiseAndSetIfChanged(ref _contacts, value, ContactsTitle); }
    }

    private PrimaryNavigationMenuItem _estimates;
    [DataMember]
    public PrimaryNavigationMenuItem Estimates
    {
      get { return _estimates; }
      set { this.RaiseAndSetIfChanged(ref _estimates, value, EstimatesTitle); }
    }

    private PrimaryNavigationMenuItem _importPdf;
    [DataMember]
    public PrimaryNavigationMenuItem ImportPdf
    {
      get { return _importPdf; }
      // No name argument is given, so the notification uses this property's own name, supplied by
      // the caller-member default.
      set { this.RaiseAndSetIfChanged(ref _importPdf, value); }
    }

    private PrimaryNavigationMenuItem _projects;
    [DataMember]
    public PrimaryNavigationMenuItem Projects
    {
      get { return _projects; }
      set { this.RaiseAndSetIfChanged(ref _projects, value, ProjectsTitle); }
    }

    private PrimaryNavigationMenuItem _accounting;
    [DataMember]
    public PrimaryNavigationMenuItem Accounting
    {
      get { return _accounting; }
      set { this.RaiseAndSetIfChanged(ref _accounting, value, AccountingTitle); }
    }

    private PrimaryNavigationMenuItem _quotes;
    [DataMember]
    public PrimaryNavigationMenuItem Quotes
    {
      get { return _quotes; }
      set { this.RaiseAndSetIfChanged(ref _quotes, value, QuotesTitle); }
    }

    private PrimaryNavigationMenuItem _techAssignments;
    [DataMember]
    public PrimaryNavigationMenuItem TechAssignments
    {
      get { return _techAssignments; }
      set { this.RaiseAndSetIfChanged(ref _techAssignments, value); }
    }

    private PrimaryNavigationMenuItem _feedback;
    [DataMember]
    public PrimaryNavigationMenuItem Feedback
    {
      get { return _feedback; }
      set { this.RaiseAndSetIfChanged(ref _feedback, value, FeedbackTitle); }
    }

    private PrimaryNavigationMenuItem _settings;
    [DataMember]
    public PrimaryNavigationMenuItem Settings
    {
      get { return _settings; }
      set { this.RaiseAndSetIfChanged(ref _settings, value, SettingsTitle); }
    }

    private PrimaryNavigationMenuItem _about;
    [DataMember]
    public PrimaryNavigationMenuItem About
    {
      get { return _about; }
      set { this.RaiseAndSetIfChanged(ref _about, value, AboutTitle); }
    }

    private PrimaryNavigationMenuItem _logout;
    [DataMember]
    public PrimaryNavigationMenuItem Logout
    {
      get { return _logout; }
      set { this.RaiseAndSetIfChanged(ref _logout, value, LogoutTitle); }
    }

    /// <summary>
    /// Fixed at construction. When true, LoadAsync skips the Import PDF item and the next item
    /// takes its position.
    /// </summary>
    private bool _hideImportPdf;

    /// <summary>
    /// Rebuilt by LoadAsync. It is null until Initialize creates it.
    /// </summary>
    public ReactiveList<PrimaryNavigationMenuItem> Items { get; private set; }

    /// <summary>
    /// The menu has no validator and an empty title because it has no input to check and no heading
    /// of its own.
    /// </summary>
    public override AbstractValidator<PrimaryNavigationMenu> Validator { get { return null; } }
    public override string Title { get { return string.Empty; } }

    public ReactiveCommand<Unit> LoadCommand { get; private set; }

    /// <summary>
    /// Each navigation command does nothing beyond completing with Unit. Its use is the execution
    /// itself, which LoadAsync triggers from item selection.
    /// </summary>
    public ReactiveCommand<Unit> NavigateToContactsCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToEstimatesCommand { get; private set; }
    public ReactiveCommand<Unit> OpenImportPdfCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToProjectsCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToAccountingCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToQuotesCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToTechAssignmentsCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToFeedbackCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToSettingsCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateToAboutCommand { get; private set; }
    public ReactiveCommand<Unit> LogoutCommand { get; private set; }

    /// <summary>
    /// Defaults to false, so the Import PDF entry is shown unless a caller opts out.
    /// </summary>
    public PrimaryNavigationMenu(bool hideImportPdf = false)
    {
      _hideImportPdf = hideImportPdf;
    }

    protected override void Initialize()
    {
      // Writes the field rather than the property, so no change notification is raised for this
      // starting value.
      _flyoutMenuEnabled = true;
      this.Items = new ReactiveList<PrimaryNavigationMenuItem>();
    }

    protected override void RegisterObservables()
    {
      // Can execute only while IsInitialized is false, so the command disables itself once
      // LoadAsync sets the flag. The guard inside LoadAsync covers direct calls too.
      this.LoadCommand = ReactiveCommand.CreateAsyncTask(
        this.WhenAnyValue(x => x.IsInitialized)
          .Select(isInitialized => !isInitialized),//only run once
        async _ => await LoadAsync()
      );

      this.NavigateToContactsCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.NavigateToEstimatesCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      // Opens a fixed web address in the device browser through the share plugin. It is the only
      // command here with work of its own.
      this.OpenImportPdfCommand = ReactiveCommand.CreateAsyncTask(
        async _ =>
        {
          await CrossShare.Current.OpenBrowser("https://app.example/pdf-import");
        }
      );
      this.NavigateToProjectsCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.NavigateToAccountingCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default));
      this.NavigateToQuotesCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.NavigateToTechAssignmentsCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.NavigateToFeedbackCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.NavigateToSettingsCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.NavigateToAboutCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
      this.LogoutCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );
    }

    protected async Task LoadAsync()
    {
      if (IsInitialized)
        return;

      // Set before the first await, so a second call made while the lookups are pending stops at
      // the guard and doesn't build the list twice. If a lookup throws, the flag stays true and
      // both this guard and LoadCommand refuse another run.
      IsInitialized = true;

      // The seven access checks are awaited one after another, and all of them finish before the
      // list is touched. The list is then cleared and refilled in one uninterrupted pass.
      var contactsEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.Contacts);
      var estimatesEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.Estimates);
      var projectsEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.Projects);
      var accountingEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.Accounting);
      var quotesEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.Quotes);
      var techAssignmentsEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.TechAssignments);
      var settingsEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(Constants.SubscriptionAccess.Settings);

      // Suppression batches the clear and every add, so observers get one reset when the block
      // ends rather than an event per change.
      using (this.Items.SuppressChangeNotifications())
      {
        this.Items.Clear();
        // Starts at -1 and is pre-incremented, so positions run 0, 1, 2 over only the items
        // actually added. For example, with Contacts off, Estimates on, Import PDF hidden and
        // Projects on, Estimates gets 0 and Projects gets 1.
        var itemIndex = -1;
        if (contactsEnabled)
        {
          // SectionIndex 0 groups the feature entries, while Feedback, Settings, About and Logout
          // use 1. The enabled flag passed here is always true, since the item is only built
          // inside its own check.
          this.Contacts = new PrimaryNavigationMenuItem(ContactsTitle, IconPaths[0], ++itemIndex, contactsEnabled) { SectionIndex = 0 };
          Items.Add(this.Contacts);
          // Forwards each selection to the matching navigation command. The same pattern repeats
          // for every item below, each with its own command.
          this.Contacts.SelectCommand.Subscribe((item) =>
            {
              NavigateToContactsCommand.Execute(null);
            }
          );
        }

        if (estimatesEnabled)
        {
          this.Estimates = new PrimaryNavigationMenuItem(EstimatesTitle, IconPaths[1], ++itemIndex, estimatesEnabled) { SectionIndex = 0 };
          this.Items.Add(this.Estimates);
          this.Estimates.SelectCommand.Subscribe((item) =>
            {
              NavigateToEstimatesCommand.Execute(null);
            }
          );
        }

        if (!_hideImportPdf)
        {
          // Not gated by subscription access. The item is added with enabled set to true whenever
          // the constructor flag does not hide it.
          this.ImportPdf = new PrimaryNavigationMenuItem(ImportPdfTitle, IconPaths[2], ++itemIndex, true) { SectionIndex = 0 };
          Items.Add(ImportPdf);
          ImportPdf.SelectCommand.Subscribe((item) =>
            {
              OpenImportPdfCommand.Execute(null);
            });
        }

        if (projectsEnabled)
        {
          this.Projects = new PrimaryNavigationMenuItem(ProjectsTitle, IconPaths[3], ++itemIndex, projectsEnabled) { SectionIndex = 0 };
          Items.Add(this.Projects);
          this.Projects.SelectCommand.Subscribe((item) =>
            {
              NavigateToProjectsCommand.Execute(null);
            }
          );
        }

        if (accountingEnabled)
        {
          this.Accounting = new PrimaryNavigationMenuItem(AccountingTitle, IconPaths[4], ++itemIndex, accountingEnabled) { SectionIndex = 0 };
          this.Items.Add(this.Accounting);
          this.Accounting.SelectCommand.Subscribe((item) =>
            {
              NavigateToAccountingCommand.Execute(null);
            }
          );
        }

        if (quotesEnabled)
        {
          this.Quotes = new PrimaryNavigationMenuItem(QuotesTitle, IconPaths[5], ++itemIndex, quotesEnabled) { SectionIndex = 0 };
          this.Items.Add(this.Quotes);
          this.Quotes.SelectCommand.Subscribe((item) =>
            {
              NavigateToQuotesCommand.Execute(null);
            }
          );
        }

        if (techAssignmentsEnabled)
        {
          this.TechAssignments = new PrimaryNavigationMenuItem(TechAssignmentsTitle, IconPaths[6], ++itemIndex, techAssignmentsEnabled) { SectionIndex = 0 };
          this.Items.Add(this.TechAssignments);
          this.TechAssignments.SelectCommand.Subscribe((item) =>
            {
              this.NavigateToTechAssignmentsCommand.Execute(null);
            }
          );
        }

        // Feedback, About and Logout are added unconditionally and use the constructor without an
        // enabled flag, so they appear whatever the subscription allows.
        this.Feedback = new PrimaryNavigationMenuItem(FeedbackTitle, IconPaths[7], ++itemIndex) { SectionIndex = 1 };
        this.Items.Add(Feedback);
        this.Feedback.SelectCommand.Subscribe((item) =>
          {
            this.NavigateToFeedbackCommand.Execute(null);
          }
        );

        // Settings sits in section 1 like the items around it but, unlike them, still depends on
        // subscription access.
        if (settingsEnabled)
        {
          this.Settings = new PrimaryNavigationMenuItem(SettingsTitle, IconPaths[8], ++itemIndex, settingsEnabled) { SectionIndex = 1 };
          this.Items.Add(this.Settings);
          this.Settings.SelectCommand.Subscribe((item) =>
            {
              NavigateToSettingsCommand.Execute(null);
            }
          );
        }

        this.About = new PrimaryNavigationMenuItem(AboutTitle, IconPaths[9], ++itemIndex) { SectionIndex = 1 };
        this.Items.Add(this.About);
        this.About.SelectCommand.Subscribe((item) =>
          {
            this.NavigateToAboutCommand.Execute(null);
          }
        );

        // Logout is always added last, so its index equals the number of items before it.
        this.Logout = new PrimaryNavigationMenuItem(LogoutTitle, IconPaths[10], ++itemIndex) { SectionIndex = 1 };
        this.Items.Add(Logout);
        this.Logout.SelectCommand.Subscribe((item) =>
          {
            this.LogoutCommand.Execute(null);
          }
        );
      }
    }
  }
}
