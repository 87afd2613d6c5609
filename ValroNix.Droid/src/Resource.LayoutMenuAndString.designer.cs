#pragma warning disable 1591

namespace ValroNix.Droid
{
	public partial class Resource
	{
		public partial class Id
		{
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Integer
		{

			// aapt resource value: 0x7f0b0004
			public const int abc_config_activityDefaultDur = 2131427332;

			// aapt resource value: 0x7f0b0005
			public const int abc_config_activityShortDur = 2131427333;

			// aapt resource value: 0x7f0b0009
			public const int app_bar_elevation_anim_duration = 2131427337;

			// aapt resource value: 0x7f0b000a
			public const int bottom_sheet_slide_duration = 2131427338;

			// aapt resource value: 0x7f0b0006
			public const int cancel_button_image_alpha = 2131427334;

			// aapt resource value: 0x7f0b0008
			public const int design_snackbar_text_max_lines = 2131427336;

			// aapt resource value: 0x7f0b0000
			public const int google_play_services_version = 2131427328;

			// aapt resource value: 0x7f0b000b
			public const int hide_password_duration = 2131427339;

			// aapt resource value: 0x7f0b0001
			public const int mr_controller_volume_group_list_animation_duration_ms = 2131427329;

			// aapt resource value: 0x7f0b0002
			public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131427330;

			// aapt resource value: 0x7f0b0003
			public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131427331;

			// aapt resource value: 0x7f0b000c
			public const int show_password_duration = 2131427340;

			// aapt resource value: 0x7f0b0007
			public const int status_bar_notification_info_maxnum = 2131427335;

			static Integer()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Integer()
			{
			}
		}

		public partial class Interpolator
		{

			// aapt resource value: 0x7f060000
			public const int mr_fast_out_slow_in = 2131099648;

			// aapt resource value: 0x7f060001
			public const int mr_linear_out_slow_in = 2131099649;

			static Interpolator()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Interpolator()
			{
			}
		}

		public partial class Layout
		{

			// aapt resource value: 0x7f03001b
			public const int About = 2130903067;

			// aapt resource value: 0x7f030000
			public const int abc_action_bar_title_item = 2130903040;

			// aapt resource value: 0x7f030001
			public const int abc_action_bar_up_container = 2130903041;

			// aapt resource value: 0x7f030002
			public const int abc_action_bar_view_list_nav_layout = 2130903042;

			// aapt resource value: 0x7f030003
			public const int abc_action_menu_item_layout = 2130903043;

			// aapt resource value: 0x7f030004
			public const int abc_action_menu_layout = 2130903044;

			// aapt resource value: 0x7f030005
			public const int abc_action_mode_bar = 2130903045;

			// aapt resource value: 0x7f030006
			public const int abc_action_mode_close_item_material = 2130903046;

			// aapt resource value: 0x7f030007
			public const int abc_activity_chooser_view = 2130903047;

			// aapt resource value: 0x7f030008
			public const int abc_activity_chooser_view_list_item = 2130903048;

			// aapt resource value: 0x7f030009
			public const int abc_alert_dialog_button_bar_material = 2130903049;

			// aapt resource value: 0x7f03000a
			public const int abc_alert_dialog_material = 2130903050;

			// aapt resource value: 0x7f03000b
			public const int abc_alert_dialog_title_material = 2130903051;

			// aapt resource value: 0x7f03000c
			public const int abc_dialog_title_material = 2130903052;

			// aapt resource value: 0x7f03000d
			public const int abc_expanded_menu_layout = 2130903053;

			// aapt resource value: 0x7f03000e
			public const int abc_list_menu_item_checkbox = 2130903054;

			// aapt resource value: 0x7f03000f
			public const int abc_list_menu_item_icon = 2130903055;

			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_layout = 2130903056;

			// aapt resource value: 0x7f030011
			public const int abc_list_menu_item_radio = 2130903057;

			// aapt resource value: 0x7f030012
			public const int abc_popup_menu_header_item_layout = 2130903058;

			// aapt resource value: 0x7f030013
			public const int abc_popup_menu_item_layout = 2130903059;

			// aapt resource value: 0x7f030014
			public const int abc_screen_content_include = 2130903060;

			// aapt resource value: 0x7f030015
			public const int abc_screen_simple = 2130903061;

			// aapt resource value: 0x7f030016
			public const int abc_screen_simple_overlay_action_mode = 2130903062;

			// aapt resource value: 0x7f030017
			public const int abc_screen_toolbar = 2130903063;

			// aapt resource value: 0x7f030018
			public const int abc_search_dropdown_item_icons_2line = 2130903064;

			// aapt resource value: 0x7f030019
			public const int abc_search_view = 2130903065;

			// aapt resource value: 0x7f03001a
			public const int abc_select_dialog_material = 2130903066;

			// aapt resource value: 0x7f03001c
			public const int Accounting_Home = 2130903068;

			// aapt resource value: 0x7f03001d
			public const int Accounting_HomeCell = 2130903069;

			// aapt resource value: 0x7f03001e
			public const int ActionLayout_Count = 2130903070;

			// aapt resource value: 0x7f03001f
			public const int BarcodeScanner_Overlay = 2130903071;

			// aapt resource value: 0x7f030020
			public const int com_facebook_activity_layout = 2130903072;

			// aapt resource value: 0x7f030021
			public const int com_facebook_device_auth_dialog_fragment = 2130903073;

			// aapt resource value: 0x7f030022
			public const int com_facebook_login_fragment = 2130903074;

			// aapt resource value: 0x7f030023
			public const int com_facebook_smart_device_dialog_fragment = 2130903075;

			// aapt resource value: 0x7f030024
			public const int com_facebook_tooltip_bubble = 2130903076;

			// aapt resource value: 0x7f030025
			public const int CommissionConventionalItemsList = 2130903077;

			// aapt resource value: 0x7f030026
			public const int CommissionConventionalItemsList_Cell = 2130903078;

			// aapt resource value: 0x7f030027
			public const int CommissionEstimate = 2130903079;

			// aapt resource value: 0x7f030028
			public const int CommissionList = 2130903080;

			// aapt resource value: 0x7f030029
			public const int CommissionPanelList = 2130903081;

			// aapt resource value: 0x7f03002a
			public const int CommissionPanelList_Cell = 2130903082;

			// aapt resource value: 0x7f03002b
			public const int CommissionPanelListContainer = 2130903083;

			// aapt resource value: 0x7f03002c
			public const int CommissionTechList_Cell = 2130903084;

			// aapt resource value: 0x7f03002d
			public const int ContactDetail = 2130903085;

			// aapt resource value: 0x7f03002e
			public const int Contacts = 2130903086;

			// aapt resource value: 0x7f03002f
			public const int Contacts_Cell = 2130903087;

			// aapt resource value: 0x7f030030
			public const int Contacts_DeviceContacts = 2130903088;

			// aapt resource value: 0x7f030031
			public const int Contacts_DeviceContacts_Cell = 2130903089;

			// aapt resource value: 0x7f030032
			public const int Contacts_HeaderCell = 2130903090;

			// aapt resource value: 0x7f030033
			public const int Contacts_SingleSelectContact = 2130903091;

			// aapt resource value: 0x7f030034
			public const int Contacts_SiteContactsSelection = 2130903092;

			// aapt resource value: 0x7f030035
			public const int CreateNewAccount = 2130903093;

			// aapt resource value: 0x7f030036
			public const int CreateNewAccount_NewPassword = 2130903094;

			// aapt resource value: 0x7f030037
			public const int design_bottom_navigation_item = 2130903095;

			// aapt resource value: 0x7f030038
			public const int design_bottom_sheet_dialog = 2130903096;

			// aapt resource value: 0x7f030039
			public const int design_layout_snackbar = 2130903097;

			// aapt resource value: 0x7f03003a
			public const int design_layout_snackbar_include = 2130903098;

			// aapt resource value: 0x7f03003b
			public const int design_layout_tab_icon = 2130903099;

			// aapt resource value: 0x7f03003c
			public const int design_layout_tab_text = 2130903100;

			// aapt resource value: 0x7f03003d
			public const int design_menu_item_action_area = 2130903101;

			// aapt resource value: 0x7f03003e
			public const int design_navigation_item = 2130903102;

			// aapt resource value: 0x7f03003f
			public const int design_navigation_item_header = 2130903103;

			// aapt resource value: 0x7f030040
			public const int design_navigation_item_separator = 2130903104;

			// aapt resource value: 0x7f030041
			public const int design_navigation_item_subheader = 2130903105;

			// aapt resource value: 0x7f030042
			public const int design_navigation_menu = 2130903106;

			// aapt resource value: 0x7f030043
			public const int design_navigation_menu_item = 2130903107;

			// aapt resource value: 0x7f030044
			public const int design_text_input_password_icon = 2130903108;

			// aapt resource value: 0x7f030045
			public const int Estimate = 2130903109;

			// aapt resource value: 0x7f030046
			public const int Estimate_AddNewContact = 2130903110;

			// aapt resource value: 0x7f030047
			public const int Estimate_AddOns = 2130903111;

			// aapt resource value: 0x7f030048
			public const int Estimate_AddOns_Cell = 2130903112;

			// aapt resource value: 0x7f030049
			public const int Estimate_ContactContainer = 2130903113;

			// aapt resource value: 0x7f03004a
			public const int Estimate_ContactContainerTab = 2130903114;

			// aapt resource value: 0x7f03004b
			public const int Estimate_ContactListCell = 2130903115;

			// aapt resource value: 0x7f03004c
			public const int Estimate_Contacts = 2130903116;

			// aapt resource value: 0x7f03004d
			public const int Estimate_ContactsList = 2130903117;

			// aapt resource value: 0x7f03004e
			public const int Estimate_EmailContainer = 2130903118;

			// aapt resource value: 0x7f03004f
			public const int Estimate_EmailLogs = 2130903119;

			// aapt resource value: 0x7f030050
			public const int Estimate_EstimateListFilter = 2130903120;

			// aapt resource value: 0x7f030051
			public const int Estimate_Insurance = 2130903121;

			// aapt resource value: 0x7f030052
			public const int Estimate_NoteCell = 2130903122;

			// aapt resource value: 0x7f030053
			public const int Estimate_Notes = 2130903123;

			// aapt resource value: 0x7f030054
			public const int Estimate_RENTARELMenu = 2130903124;

			// aapt resource value: 0x7f030055
			public const int Estimate_RENTARELMenu_ListCell = 2130903125;

			// aapt resource value: 0x7f030056
			public const int Estimate_RENTARELOperation = 2130903126;

			// aapt resource value: 0x7f030057
			public const int Estimate_RENTARELPanelSelection = 2130903127;

			// aapt resource value: 0x7f030058
			public const int Estimate_RENTARELPanelSelection_Cell = 2130903128;

			// aapt resource value: 0x7f030059
			public const int Estimate_RENTARELType = 2130903129;

			// aapt resource value: 0x7f03005a
			public const int Estimate_RENTARELType_Cell = 2130903130;

			// aapt resource value: 0x7f03005b
			public const int Estimate_photoEdit = 2130903131;

			// aapt resource value: 0x7f03005c
			public const int Estimate_photoGridview_Cell = 2130903132;

			// aapt resource value: 0x7f03005d
			public const int Estimate_photoGridviewItem_Cell = 2130903133;

			// aapt resource value: 0x7f03005e
			public const int Estimate_ProjectSiteFilter = 2130903134;

			// aapt resource value: 0x7f03005f
			public const int Estimate_ProjectSiteSelection = 2130903135;

			// aapt resource value: 0x7f030060
			public const int Estimate_RatesTaxes = 2130903136;

			// aapt resource value: 0x7f030061
			public const int Estimate_RepairOperation_SUBL = 2130903137;

			// aapt resource value: 0x7f030062
			public const int Estimate_REPLCell = 2130903138;

			// aapt resource value: 0x7f030063
			public const int Estimate_REPLList = 2130903139;

			// aapt resource value: 0x7f030064
			public const int Estimate_RICell = 2130903140;

			// aapt resource value: 0x7f030065
			public const int Estimate_RIList = 2130903141;

			// aapt resource value: 0x7f030066
			public const int Estimate_SelectableContactListCell = 2130903142;

			// aapt resource value: 0x7f030067
			public const int Estimate_Vehicle = 2130903143;

			// aapt resource value: 0x7f030068
			public const int Estimate_VehicleType_Cell = 2130903144;

			// aapt resource value: 0x7f030069
			public const int Estimate_ViewEstimateReport = 2130903145;

			// aapt resource value: 0x7f03006a
			public const int EstimateIcon_gridsingle = 2130903146;

			// aapt resource value: 0x7f03006b
			public const int EstimateList = 2130903147;

			// aapt resource value: 0x7f03006c
			public const int EstimateList_Cell = 2130903148;

			// aapt resource value: 0x7f03006d
			public const int EstimateList_CondensedCell = 2130903149;

			// aapt resource value: 0x7f03006e
			public const int EstimateList_EstimateListSummaryCell = 2130903150;

			// aapt resource value: 0x7f03006f
			public const int EstimateList_GroupCell = 2130903151;

			// aapt resource value: 0x7f030070
			public const int EstimateList_SelectableCell = 2130903152;

			// aapt resource value: 0x7f030071
			public const int EstimateListFooter = 2130903153;

			// aapt resource value: 0x7f030072
			public const int EstimatesMenu = 2130903154;

			// aapt resource value: 0x7f030073
			public const int Feedback = 2130903155;

			// aapt resource value: 0x7f030074
			public const int floatlabeledspinner_dialog = 2130903156;

			// aapt resource value: 0x7f030075
			public const int floatlabeledspinner_dropdown = 2130903157;

			// aapt resource value: 0x7f030076
			public const int Invoice_AddEditInvoice = 2130903158;

			// aapt resource value: 0x7f030077
			public const int Invoice_EditNewInvoice = 2130903159;

			// aapt resource value: 0x7f030078
			public const int Invoice_Notes = 2130903160;

			// aapt resource value: 0x7f030079
			public const int Invoice_SelectEstimateList = 2130903161;

			// aapt resource value: 0x7f03007a
			public const int InvoiceDetails = 2130903162;

			// aapt resource value: 0x7f03007b
			public const int InvoiceList = 2130903163;

			// aapt resource value: 0x7f03007c
			public const int InvoiceList_Cell = 2130903164;

			// aapt resource value: 0x7f03007d
			public const int InvoicePanels = 2130903165;

			// aapt resource value: 0x7f03007e
			public const int InvoicePanels_Cell = 2130903166;

			// aapt resource value: 0x7f03007f
			public const int loading = 2130903167;

			// aapt resource value: 0x7f030080
			public const int loadingimage = 2130903168;

			// aapt resource value: 0x7f030081
			public const int loadingprogress = 2130903169;

			// aapt resource value: 0x7f030082
			public const int Login = 2130903170;

			// aapt resource value: 0x7f030083
			public const int ManageProfile = 2130903171;

			// aapt resource value: 0x7f030084
			public const int messenger_button_send_blue_large = 2130903172;

			// aapt resource value: 0x7f030085
			public const int messenger_button_send_blue_round = 2130903173;

			// aapt resource value: 0x7f030086
			public const int messenger_button_send_blue_small = 2130903174;

			// aapt resource value: 0x7f030087
			public const int messenger_button_send_white_large = 2130903175;

			// aapt resource value: 0x7f030088
			public const int messenger_button_send_white_round = 2130903176;

			// aapt resource value: 0x7f030089
			public const int messenger_button_send_white_small = 2130903177;

			// aapt resource value: 0x7f03008a
			public const int mr_chooser_dialog = 2130903178;

			// aapt resource value: 0x7f03008b
			public const int mr_chooser_list_item = 2130903179;

			// aapt resource value: 0x7f03008c
			public const int mr_controller_material_dialog_b = 2130903180;

			// aapt resource value: 0x7f03008d
			public const int mr_controller_volume_item = 2130903181;

			// aapt resource value: 0x7f03008e
			public const int mr_playback_control = 2130903182;

			// aapt resource value: 0x7f03008f
			public const int mr_volume_control = 2130903183;

			// aapt resource value: 0x7f030090
			public const int NavigationDrawer_Cell = 2130903184;

			// aapt resource value: 0x7f030091
			public const int NavigationDrawer_DrawerLayout = 2130903185;

			// aapt resource value: 0x7f030092
			public const int notification_action = 2130903186;

			// aapt resource value: 0x7f030093
			public const int notification_action_tombstone = 2130903187;

			// aapt resource value: 0x7f030094
			public const int notification_media_action = 2130903188;

			// aapt resource value: 0x7f030095
			public const int notification_media_cancel_action = 2130903189;

			// aapt resource value: 0x7f030096
			public const int notification_template_big_media = 2130903190;

			// aapt resource value: 0x7f030097
			public const int notification_template_big_media_custom = 2130903191;

			// aapt resource value: 0x7f030098
			public const int notification_template_big_media_narrow = 2130903192;

			// aapt resource value: 0x7f030099
			public const int notification_template_big_media_narrow_custom = 2130903193;

			// aapt resource value: 0x7f03009a
			public const int notification_template_custom_big = 2130903194;

			// aapt resource value: 0x7f03009b
			public const int notification_template_icon_group = 2130903195;

			// aapt resource value: 0x7f03009c
			public const int notification_template_lines_media = 2130903196;

			// aapt resource value: 0x7f03009d
			public const int notification_template_media = 2130903197;

			// aapt resource value: 0x7f03009e
			public const int notification_template_media_custom = 2130903198;

			// aapt resource value: 0x7f03009f
			public const int notification_template_part_chronometer = 2130903199;

			// aapt resource value: 0x7f0300a0
			public const int notification_template_part_time = 2130903200;

			// aapt resource value: 0x7f0300a1
			public const int PaidInFullList = 2130903201;

			// aapt resource value: 0x7f0300a2
			public const int PaidInFullList_Cell = 2130903202;

			// aapt resource value: 0x7f0300a3
			public const int PasswordManagement = 2130903203;

			// aapt resource value: 0x7f0300a4
			public const int Payable_ViewPayable = 2130903204;

			// aapt resource value: 0x7f0300a5
			public const int PayableList = 2130903205;

			// aapt resource value: 0x7f0300a6
			public const int PayableList_Cell = 2130903206;

			// aapt resource value: 0x7f0300a7
			public const int valronix_tab_indicator_holo = 2130903207;

			// aapt resource value: 0x7f0300a8
			public const int RENTARELType_Header = 2130903208;

			// aapt resource value: 0x7f0300a9
			public const int RENTARELUser_Cell = 2130903209;

			// aapt resource value: 0x7f0300aa
			public const int PhotoGrid = 2130903210;

			// aapt resource value: 0x7f0300ab
			public const int Photos_PhotoContainer = 2130903211;

			// aapt resource value: 0x7f0300ac
			public const int place_autocomplete_fragment = 2130903212;

			// aapt resource value: 0x7f0300ad
			public const int place_autocomplete_item_powered_by_google = 2130903213;

			// aapt resource value: 0x7f0300ae
			public const int place_autocomplete_item_prediction = 2130903214;

			// aapt resource value: 0x7f0300af
			public const int place_autocomplete_progress = 2130903215;

			// aapt resource value: 0x7f0300b0
			public const int Project_Cell = 2130903216;

			// aapt resource value: 0x7f0300b1
			public const int Project_SelectableCell = 2130903217;

			// aapt resource value: 0x7f0300b2
			public const int ProjectInvite_Cell = 2130903218;

			// aapt resource value: 0x7f0300b3
			public const int Projects_AddEditProject = 2130903219;

			// aapt resource value: 0x7f0300b4
			public const int Projects_EditProjectInvite = 2130903220;

			// aapt resource value: 0x7f0300b5
			public const int Projects_ProjectContainer = 2130903221;

			// aapt resource value: 0x7f0300b6
			public const int Projects_ProjectContainerTab = 2130903222;

			// aapt resource value: 0x7f0300b7
			public const int Projects_ProjectHome = 2130903223;

			// aapt resource value: 0x7f0300b8
			public const int Projects_ProjectInviteList = 2130903224;

			// aapt resource value: 0x7f0300b9
			public const int Projects_ProjectList = 2130903225;

			// aapt resource value: 0x7f0300ba
			public const int Projects_SearchRentarelUsers = 2130903226;

			// aapt resource value: 0x7f0300bb
			public const int ProjectSiteUsers_AddEditProjectSiteUser = 2130903227;

			// aapt resource value: 0x7f0300bc
			public const int ProjectSiteUsers_InvitationSiteCell = 2130903228;

			// aapt resource value: 0x7f0300bd
			public const int ProjectSiteUsers_ProjectSiteUserCell = 2130903229;

			// aapt resource value: 0x7f0300be
			public const int ProjectSiteUsers_ProjectSiteUserList = 2130903230;

			// aapt resource value: 0x7f0300bf
			public const int ProjectSiteUsers_SelectContactList = 2130903231;

			// aapt resource value: 0x7f0300c0
			public const int ProjectSiteUsers_SelectSitesList = 2130903232;

			// aapt resource value: 0x7f0300c1
			public const int ProjectSiteUsers_ViewProjectSiteUser = 2130903233;

			// aapt resource value: 0x7f0300c2
			public const int ProjectSiteUsers_ViewUserInRadius = 2130903234;

			// aapt resource value: 0x7f0300c3
			public const int ProjectSiteUsers_ViewUserInRadius_MapMarker = 2130903235;

			// aapt resource value: 0x7f0300c4
			public const int Quote_AddEditQuote = 2130903236;

			// aapt resource value: 0x7f0300c5
			public const int Quote_EditPerVehicleCost = 2130903237;

			// aapt resource value: 0x7f0300c6
			public const int Quote_EstimateSelectList = 2130903238;

			// aapt resource value: 0x7f0300c7
			public const int QuoteList = 2130903239;

			// aapt resource value: 0x7f0300c8
			public const int QuoteList_Cell = 2130903240;

			// aapt resource value: 0x7f0300c9
			public const int QuoteList_SectionHeader = 2130903241;

			// aapt resource value: 0x7f0300ca
			public const int RepairOperation = 2130903242;

			// aapt resource value: 0x7f0300cb
			public const int RepairOperation_Compare = 2130903243;

			// aapt resource value: 0x7f0300cc
			public const int RepairOperation_RENTARELContainer = 2130903244;

			// aapt resource value: 0x7f0300cd
			public const int RepairOperation_RENTARELContainerTab = 2130903245;

			// aapt resource value: 0x7f0300ce
			public const int RepairOperation_ReplListViewCell = 2130903246;

			// aapt resource value: 0x7f0300cf
			public const int RepairOperation_REPLSelectList = 2130903247;

			// aapt resource value: 0x7f0300d0
			public const int RepairOperation_REPLSelectListCell = 2130903248;

			// aapt resource value: 0x7f0300d1
			public const int RepairOperation_RiPartSelectView = 2130903249;

			// aapt resource value: 0x7f0300d2
			public const int RepairOperation_RiPartSelectViewCell = 2130903250;

			// aapt resource value: 0x7f0300d3
			public const int RepairOperation_RISelectList = 2130903251;

			// aapt resource value: 0x7f0300d4
			public const int RepairOperation_RISelectListCell = 2130903252;

			// aapt resource value: 0x7f0300d5
			public const int RepairOperations_SeverityCountRow = 2130903253;

			// aapt resource value: 0x7f0300d6
			public const int ReplPartCreate = 2130903254;

			// aapt resource value: 0x7f0300d7
			public const int ReplPartEdit = 2130903255;

			// aapt resource value: 0x7f0300d8
			public const int ReplPartSelect = 2130903256;

			// aapt resource value: 0x7f0300d9
			public const int ReplPartSelect_Cell = 2130903257;

			// aapt resource value: 0x7f0300da
			public const int ResetPassword = 2130903258;

			// aapt resource value: 0x7f0300db
			public const int RiPartCreate = 2130903259;

			// aapt resource value: 0x7f0300dc
			public const int ScannerActivity = 2130903260;

			// aapt resource value: 0x7f0300dd
			public const int SectionHeader = 2130903261;

			// aapt resource value: 0x7f0300de
			public const int select_dialog_item_material = 2130903262;

			// aapt resource value: 0x7f0300df
			public const int select_dialog_multichoice_material = 2130903263;

			// aapt resource value: 0x7f0300e0
			public const int select_dialog_singlechoice_material = 2130903264;

			// aapt resource value: 0x7f0300e1
			public const int SelectableContacts = 2130903265;

			// aapt resource value: 0x7f0300e2
			public const int Settings = 2130903266;

			// aapt resource value: 0x7f0300e3
			public const int Settings_AddUsers = 2130903267;

			// aapt resource value: 0x7f0300e4
			public const int Settings_Billing = 2130903268;

			// aapt resource value: 0x7f0300e5
			public const int Settings_Cell = 2130903269;

			// aapt resource value: 0x7f0300e6
			public const int Settings_DefaultRates = 2130903270;

			// aapt resource value: 0x7f0300e7
			public const int Settings_Environment = 2130903271;

			// aapt resource value: 0x7f0300e8
			public const int Settings_Menu = 2130903272;

			// aapt resource value: 0x7f0300e9
			public const int Settings_Rates = 2130903273;

			// aapt resource value: 0x7f0300ea
			public const int SimpleEstimateCell = 2130903274;

			// aapt resource value: 0x7f0300eb
			public const int Site_Cell = 2130903275;

			// aapt resource value: 0x7f0300ec
			public const int Site_Contacts_Cell = 2130903276;

			// aapt resource value: 0x7f0300ed
			public const int Sites_AddEditSite = 2130903277;

			// aapt resource value: 0x7f0300ee
			public const int Sites_SelectableCell = 2130903278;

			// aapt resource value: 0x7f0300ef
			public const int Sites_SiteContactList = 2130903279;

			// aapt resource value: 0x7f0300f0
			public const int Sites_SiteContainer = 2130903280;

			// aapt resource value: 0x7f0300f1
			public const int Sites_SiteList = 2130903281;

			// aapt resource value: 0x7f0300f2
			public const int Sites_SiteRetail = 2130903282;

			// aapt resource value: 0x7f0300f3
			public const int Sites_SiteWholesale = 2130903283;

			// aapt resource value: 0x7f0300f4
			public const int Sites_ViewSite = 2130903284;

			// aapt resource value: 0x7f0300f5
			public const int SplashScreen = 2130903285;

			// aapt resource value: 0x7f0300f6
			public const int SplitPayment = 2130903286;

			// aapt resource value: 0x7f0300f7
			public const int support_simple_spinner_dropdown_item = 2130903287;

			// aapt resource value: 0x7f0300f8
			public const int Techs_EstimateSelect = 2130903288;

			// aapt resource value: 0x7f0300f9
			public const int Techs_EstimateSelectCell = 2130903289;

			// aapt resource value: 0x7f0300fa
			public const int Techs_SelectableTechAccountListCell = 2130903290;

			// aapt resource value: 0x7f0300fb
			public const int Techs_SelectableTechEstimateListCell = 2130903291;

			// aapt resource value: 0x7f0300fc
			public const int Techs_TechAccountList = 2130903292;

			// aapt resource value: 0x7f0300fd
			public const int Techs_TechEstimateList = 2130903293;

			// aapt resource value: 0x7f0300fe
			public const int Techs_TechSelect = 2130903294;

			// aapt resource value: 0x7f0300ff
			public const int Techs_TechSelectCell = 2130903295;

			// aapt resource value: 0x7f030100
			public const int Techs_TechVerification = 2130903296;

			// aapt resource value: 0x7f030101
			public const int Vehicle_Cell = 2130903297;

			// aapt resource value: 0x7f030102
			public const int zxingscanneractivitylayout = 2130903298;

			// aapt resource value: 0x7f030103
			public const int zxingscannerfragmentlayout = 2130903299;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class Menu
		{

			// aapt resource value: 0x7f100000
			public const int commission_estimate_menu = 2131755008;

			// aapt resource value: 0x7f100001
			public const int commission_list_menu = 2131755009;

			// aapt resource value: 0x7f100002
			public const int commission_panel_container_menu = 2131755010;

			// aapt resource value: 0x7f100003
			public const int contact_device_contact_list_menu = 2131755011;

			// aapt resource value: 0x7f100004
			public const int contacts_singleselectcontact_menu = 2131755012;

			// aapt resource value: 0x7f100005
			public const int estimate_addons_menu = 2131755013;

			// aapt resource value: 0x7f100006
			public const int estimate_contactList_menu = 2131755014;

			// aapt resource value: 0x7f100007
			public const int estimate_email_menu = 2131755015;

			// aapt resource value: 0x7f100008
			public const int estimate_filter_menu = 2131755016;

			// aapt resource value: 0x7f100009
			public const int estimate_insurance_menu = 2131755017;

			// aapt resource value: 0x7f10000a
			public const int estimate_list_item_menu = 2131755018;

			// aapt resource value: 0x7f10000b
			public const int estimate_list_menu = 2131755019;

			// aapt resource value: 0x7f10000c
			public const int estimate_menu = 2131755020;

			// aapt resource value: 0x7f10000d
			public const int estimate_newContact_menu = 2131755021;

			// aapt resource value: 0x7f10000e
			public const int estimate_noteList_menu = 2131755022;

			// aapt resource value: 0x7f10000f
			public const int estimate_rentarel_type = 2131755023;

			// aapt resource value: 0x7f100010
			public const int estimate_pdroperation_menu = 2131755024;

			// aapt resource value: 0x7f100011
			public const int estimate_photo_edit_menu = 2131755025;

			// aapt resource value: 0x7f100012
			public const int estimate_photos_menu = 2131755026;

			// aapt resource value: 0x7f100013
			public const int estimate_projectsiteselection = 2131755027;

			// aapt resource value: 0x7f100014
			public const int estimate_rates_menu = 2131755028;

			// aapt resource value: 0x7f100015
			public const int estimate_selectableContactList_menu = 2131755029;

			// aapt resource value: 0x7f100016
			public const int estimate_vehicle_menu = 2131755030;

			// aapt resource value: 0x7f100017
			public const int estimate_vehiclepanel_menu = 2131755031;

			// aapt resource value: 0x7f100018
			public const int estimate_viewestimatereport_menu = 2131755032;

			// aapt resource value: 0x7f100019
			public const int invoice_addeditinvoice_menu = 2131755033;

			// aapt resource value: 0x7f10001a
			public const int invoice_details_menu = 2131755034;

			// aapt resource value: 0x7f10001b
			public const int invoice_editnewinvoice = 2131755035;

			// aapt resource value: 0x7f10001c
			public const int invoice_list_menu = 2131755036;

			// aapt resource value: 0x7f10001d
			public const int invoice_panels_menu = 2131755037;

			// aapt resource value: 0x7f10001e
			public const int invoice_selectestimatelist_menu = 2131755038;

			// aapt resource value: 0x7f10001f
			public const int login_options_menu = 2131755039;

			// aapt resource value: 0x7f100020
			public const int main_activity_actions = 2131755040;

			// aapt resource value: 0x7f100021
			public const int paidinfulllist_menu = 2131755041;

			// aapt resource value: 0x7f100022
			public const int payable_list_menu = 2131755042;

			// aapt resource value: 0x7f100023
			public const int payable_menu = 2131755043;

			// aapt resource value: 0x7f100024
			public const int rentarel_estimate_operation_menu = 2131755044;

			// aapt resource value: 0x7f100025
			public const int project_addedit_menu = 2131755045;

			// aapt resource value: 0x7f100026
			public const int project_edit_project_invite_menu = 2131755046;

			// aapt resource value: 0x7f100027
			public const int project_home_menu = 2131755047;

			// aapt resource value: 0x7f100028
			public const int project_list_item_menu = 2131755048;

			// aapt resource value: 0x7f100029
			public const int project_list_menu = 2131755049;

			// aapt resource value: 0x7f10002a
			public const int Projects_ProjectContainerMenu = 2131755050;

			// aapt resource value: 0x7f10002b
			public const int projectsiteuserlist_menu = 2131755051;

			// aapt resource value: 0x7f10002c
			public const int quote_addeditquote_menu = 2131755052;

			// aapt resource value: 0x7f10002d
			public const int quote_editpervehiclecost_menu = 2131755053;

			// aapt resource value: 0x7f10002e
			public const int quote_estimateselectlist_menu = 2131755054;

			// aapt resource value: 0x7f10002f
			public const int quote_previewquote_menu = 2131755055;

			// aapt resource value: 0x7f100030
			public const int quotelist_menu = 2131755056;

			// aapt resource value: 0x7f100031
			public const int repair_operation_compare_menu = 2131755057;

			// aapt resource value: 0x7f100032
			public const int repair_operation_dashboard = 2131755058;

			// aapt resource value: 0x7f100033
			public const int repair_operation_menu = 2131755059;

			// aapt resource value: 0x7f100034
			public const int repair_operation_repl_menu = 2131755060;

			// aapt resource value: 0x7f100035
			public const int repair_operation_ri_menu = 2131755061;

			// aapt resource value: 0x7f100036
			public const int repl_part_select_menu = 2131755062;

			// aapt resource value: 0x7f100037
			public const int replpartedit_menu = 2131755063;

			// aapt resource value: 0x7f100038
			public const int settings_options_menu = 2131755064;

			// aapt resource value: 0x7f100039
			public const int settings_password_menu = 2131755065;

			// aapt resource value: 0x7f10003a
			public const int settings_profile_menu = 2131755066;

			// aapt resource value: 0x7f10003b
			public const int settings_rate_menu = 2131755067;

			// aapt resource value: 0x7f10003c
			public const int settings_resetpassword_menu = 2131755068;

			// aapt resource value: 0x7f10003d
			public const int signature_menu = 2131755069;

			// aapt resource value: 0x7f10003e
			public const int site_add_edit_menu = 2131755070;

			// aapt resource value: 0x7f10003f
			public const int site_contacts_list_menu = 2131755071;

			// aapt resource value: 0x7f100040
			public const int site_contacts_list_popup_menu = 2131755072;

			// aapt resource value: 0x7f100041
			public const int site_list_menu = 2131755073;

			// aapt resource value: 0x7f100042
			public const int site_select_menu = 2131755074;

			// aapt resource value: 0x7f100043
			public const int site_view_menu = 2131755075;

			// aapt resource value: 0x7f100044
			public const int split_payment_menu = 2131755076;

			// aapt resource value: 0x7f100045
			public const int tech_account_list_menu = 2131755077;

			// aapt resource value: 0x7f100046
			public const int tech_estimate_list_menu = 2131755078;

			// aapt resource value: 0x7f100047
			public const int tech_estimate_select_menu = 2131755079;

			// aapt resource value: 0x7f100048
			public const int tech_verification_menu = 2131755080;

			// aapt resource value: 0x7f100049
			public const int user_add_edit_menu = 2131755081;

			// aapt resource value: 0x7f10004a
			public const int user_list_menu = 2131755082;

			// aapt resource value: 0x7f10004b
			public const int user_view_menu = 2131755083;

			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Menu()
			{
			}
		}

		public partial class Raw
		{

			// aapt resource value: 0x7f070000
			public const int gtm_analytics = 2131165184;

			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Raw()
			{
			}
		}

		public partial class String
		{

			// aapt resource value: 0x7f0a0079
			public const int ApplicationName = 2131361913;

			// aapt resource value: 0x7f0a0078
			public const int PackageName = 2131361912;

			// aapt resource value: 0x7f0a004f
			public const int abc_action_bar_home_description = 2131361871;

			// aapt resource value: 0x7f0a0050
			public const int abc_action_bar_home_description_format = 2131361872;

			// aapt resource value: 0x7f0a0051
			public const int abc_action_bar_home_subtitle_description_format = 2131361873;

			// aapt resource value: 0x7f0a0052
			public const int abc_action_bar_up_description = 2131361874;

			// aapt resource value: 0x7f0a0053
			public const int abc_action_menu_overflow_description = 2131361875;

			// aapt resource value: 0x7f0a0054
			public const int abc_action_mode_done = 2131361876;

			// aapt resource value: 0x7f0a0055
			public const int abc_activity_chooser_view_see_all = 2131361877;

			// aapt resource value: 0x7f0a0056
			public const int abc_activitychooserview_choose_application = 2131361878;

			// aapt resource value: 0x7f0a0057
			public const int abc_capital_off = 2131361879;

			// aapt resource value: 0x7f0a0058
			public const int abc_capital_on = 2131361880;

			// aapt resource value: 0x7f0a0064
			public const int abc_font_family_body_1_material = 2131361892;

			// aapt resource value: 0x7f0a0065
			public const int abc_font_family_body_2_material = 2131361893;

			// aapt resource value: 0x7f0a0066
			public const int abc_font_family_button_material = 2131361894;

			// aapt resource value: 0x7f0a0067
			public const int abc_font_family_caption_material = 2131361895;

			// aapt resource value: 0x7f0a0068
			public const int abc_font_family_display_1_material = 2131361896;

			// aapt resource value: 0x7f0a0069
			public const int abc_font_family_display_2_material = 2131361897;

			// aapt resource value: 0x7f0a006a
			public const int abc_font_family_display_3_material = 2131361898;

			// aapt resource value: 0x7f0a006b
			public const int abc_font_family_display_4_material = 2131361899;

			// aapt resource value: 0x7f0a006c
			public const int abc_font_family_headline_material = 2131361900;

			// aapt resource value: 0x7f0a006d
			public const int abc_font_family_menu_material = 2131361901;

			// aapt resource value: 0x7f0a006e
			public const int abc_font_family_subhead_material = 2131361902;

			// aapt resource value: 0x7f0a006f
			public const int abc_font_family_title_material = 2131361903;

			// aapt resource value: 0x7f0a0059
			public const int abc_search_hint = 2131361881;

			// aapt resource value: 0x7f0a005a
			public const int abc_searchview_description_clear = 2131361882;

			// aapt resource value: 0x7f0a005b
			public const int abc_searchview_description_query = 2131361883;

			// aapt resource value: 0x7f0a005c
			public const int abc_searchview_description_search = 2131361884;

			// aapt resource value: 0x7f0a005d
			public const int abc_searchview_description_submit = 2131361885;

			// aapt resource value: 0x7f0a005e
			public const int abc_searchview_description_voice = 2131361886;

			// aapt resource value: 0x7f0a005f
			public const int abc_shareactionprovider_share_with = 2131361887;

			// aapt resource value: 0x7f0a0060
			public const int abc_shareactionprovider_share_with_application = 2131361888;

			// aapt resource value: 0x7f0a0061
			public const int abc_toolbar_collapse_description = 2131361889;

			// aapt resource value: 0x7f0a0082
			public const int aboutTitle = 2131361922;

			// aapt resource value: 0x7f0a0085
			public const int accountingTitle = 2131361925;

			// aapt resource value: 0x7f0a009c
			public const int action_add = 2131361948;

			// aapt resource value: 0x7f0a009a
			public const int action_addContact = 2131361946;

			// aapt resource value: 0x7f0a009b
			public const int action_addNote = 2131361947;

			// aapt resource value: 0x7f0a0091
			public const int action_cancel = 2131361937;

			// aapt resource value: 0x7f0a0096
			public const int action_delete = 2131361942;

			// aapt resource value: 0x7f0a0097
			public const int action_edit = 2131361943;

			// aapt resource value: 0x7f0a0094
			public const int action_help = 2131361940;

			// aapt resource value: 0x7f0a009d
			public const int action_import = 2131361949;

			// aapt resource value: 0x7f0a0093
			public const int action_notes = 2131361939;

			// aapt resource value: 0x7f0a0098
			public const int action_print = 2131361944;

			// aapt resource value: 0x7f0a0095
			public const int action_save = 2131361941;

			// aapt resource value: 0x7f0a0092
			public const int action_settings = 2131361938;

			// aapt resource value: 0x7f0a0099
			public const int action_share = 2131361945;

			// aapt resource value: 0x7f0a008e
			public const int addUsers = 2131361934;
			
			// aapt resource value: 0x7f0a0070
			public const int appbar_scrolling_view_behavior = 2131361904;

			// aapt resource value: 0x7f0a0003
			public const int auth_google_play_services_client_facebook_display_name = 2131361795;

			// aapt resource value: 0x7f0a0002
			public const int auth_google_play_services_client_google_display_name = 2131361794;

			// aapt resource value: 0x7f0a008d
			public const int billing = 2131361933;

			// aapt resource value: 0x7f0a0071
			public const int bottom_sheet_behavior = 2131361905;

			// aapt resource value: 0x7f0a0072
			public const int character_counter_pattern = 2131361906;

			// aapt resource value: 0x7f0a0022
			public const int com_facebook_device_auth_instructions = 2131361826;

			// aapt resource value: 0x7f0a0023
			public const int com_facebook_image_download_unknown_error = 2131361827;

			// aapt resource value: 0x7f0a0024
			public const int com_facebook_internet_permission_error_message = 2131361828;

			// aapt resource value: 0x7f0a0025
			public const int com_facebook_internet_permission_error_title = 2131361829;

			// aapt resource value: 0x7f0a0026
			public const int com_facebook_like_button_liked = 2131361830;

			// aapt resource value: 0x7f0a0027
			public const int com_facebook_like_button_not_liked = 2131361831;

			// aapt resource value: 0x7f0a0028
			public const int com_facebook_loading = 2131361832;

			// aapt resource value: 0x7f0a0029
			public const int com_facebook_loginview_cancel_action = 2131361833;

			// aapt resource value: 0x7f0a002a
			public const int com_facebook_loginview_log_in_button = 2131361834;

			// aapt resource value: 0x7f0a002b
			public const int com_facebook_loginview_log_in_button_continue = 2131361835;

			// aapt resource value: 0x7f0a002c
			public const int com_facebook_loginview_log_in_button_long = 2131361836;

			// aapt resource value: 0x7f0a002d
			public const int com_facebook_loginview_log_out_action = 2131361837;

			// aapt resource value: 0x7f0a002e
			public const int com_facebook_loginview_log_out_button = 2131361838;

			// aapt resource value: 0x7f0a002f
			public const int com_facebook_loginview_logged_in_as = 2131361839;

			// aapt resource value: 0x7f0a0030
			public const int com_facebook_loginview_logged_in_using_facebook = 2131361840;

			// aapt resource value: 0x7f0a0031
			public const int com_facebook_send_button_text = 2131361841;

			// aapt resource value: 0x7f0a0032
			public const int com_facebook_share_button_text = 2131361842;

			// aapt resource value: 0x7f0a0033
			public const int com_facebook_smart_device_instructions = 2131361843;

			// aapt resource value: 0x7f0a0034
			public const int com_facebook_smart_device_instructions_or = 2131361844;

			// aapt resource value: 0x7f0a0035
			public const int com_facebook_smart_login_confirmation_cancel = 2131361845;

			// aapt resource value: 0x7f0a0036
			public const int com_facebook_smart_login_confirmation_continue_as = 2131361846;

			// aapt resource value: 0x7f0a0037
			public const int com_facebook_smart_login_confirmation_title = 2131361847;

			// aapt resource value: 0x7f0a0038
			public const int com_facebook_tooltip_default = 2131361848;

			// aapt resource value: 0x7f0a001a
			public const int common_google_play_services_api_unavailable_text = 2131361818;

			// aapt resource value: 0x7f0a000c
			public const int common_google_play_services_enable_button = 2131361804;

			// aapt resource value: 0x7f0a000b
			public const int common_google_play_services_enable_text = 2131361803;

			// aapt resource value: 0x7f0a000a
			public const int common_google_play_services_enable_title = 2131361802;

			// aapt resource value: 0x7f0a0009
			public const int common_google_play_services_install_button = 2131361801;

			// aapt resource value: 0x7f0a0007
			public const int common_google_play_services_install_text_phone = 2131361799;

			// aapt resource value: 0x7f0a0008
			public const int common_google_play_services_install_text_tablet = 2131361800;

			// aapt resource value: 0x7f0a0006
			public const int common_google_play_services_install_title = 2131361798;

			// aapt resource value: 0x7f0a0015
			public const int common_google_play_services_invalid_account_text = 2131361813;

			// aapt resource value: 0x7f0a0014
			public const int common_google_play_services_invalid_account_title = 2131361812;

			// aapt resource value: 0x7f0a0013
			public const int common_google_play_services_network_error_text = 2131361811;

			// aapt resource value: 0x7f0a0012
			public const int common_google_play_services_network_error_title = 2131361810;

			// aapt resource value: 0x7f0a0005
			public const int common_google_play_services_notification_ticker = 2131361797;

			// aapt resource value: 0x7f0a001e
			public const int common_google_play_services_restricted_profile_text = 2131361822;

			// aapt resource value: 0x7f0a001d
			public const int common_google_play_services_restricted_profile_title = 2131361821;

			// aapt resource value: 0x7f0a001c
			public const int common_google_play_services_sign_in_failed_text = 2131361820;

			// aapt resource value: 0x7f0a001b
			public const int common_google_play_services_sign_in_failed_title = 2131361819;

			// aapt resource value: 0x7f0a0004
			public const int common_google_play_services_unknown_issue = 2131361796;

			// aapt resource value: 0x7f0a0017
			public const int common_google_play_services_unsupported_text = 2131361815;

			// aapt resource value: 0x7f0a0016
			public const int common_google_play_services_unsupported_title = 2131361814;

			// aapt resource value: 0x7f0a0018
			public const int common_google_play_services_update_button = 2131361816;

			// aapt resource value: 0x7f0a000e
			public const int common_google_play_services_update_text = 2131361806;

			// aapt resource value: 0x7f0a000d
			public const int common_google_play_services_update_title = 2131361805;

			// aapt resource value: 0x7f0a0011
			public const int common_google_play_services_updating_text = 2131361809;

			// aapt resource value: 0x7f0a0010
			public const int common_google_play_services_updating_title = 2131361808;

			// aapt resource value: 0x7f0a000f
			public const int common_google_play_services_wear_update_text = 2131361807;

			// aapt resource value: 0x7f0a0019
			public const int common_open_on_phone = 2131361817;

			// aapt resource value: 0x7f0a001f
			public const int common_signin_button_text = 2131361823;

			// aapt resource value: 0x7f0a0020
			public const int common_signin_button_text_long = 2131361824;

			// aapt resource value: 0x7f0a007f
			public const int contactsTitle = 2131361919;

			// aapt resource value: 0x7f0a0089
			public const int drawer_close = 2131361929;

			// aapt resource value: 0x7f0a0088
			public const int drawer_open = 2131361928;

			// aapt resource value: 0x7f0a007c
			public const int estimateTitle = 2131361916;

			// aapt resource value: 0x7f0a007a
			public const int facebook_app_id = 2131361914;

			// aapt resource value: 0x7f0a0081
			public const int feedbackTitle = 2131361921;

			// aapt resource value: 0x7f0a0021
			public const int library_name = 2131361825;

			// aapt resource value: 0x7f0a0083
			public const int logoutTitle = 2131361923;

			// aapt resource value: 0x7f0a0039
			public const int messenger_send_button_text = 2131361849;

			// aapt resource value: 0x7f0a003a
			public const int mr_button_content_description = 2131361850;

			// aapt resource value: 0x7f0a003b
			public const int mr_cast_button_connected = 2131361851;

			// aapt resource value: 0x7f0a003c
			public const int mr_cast_button_connecting = 2131361852;

			// aapt resource value: 0x7f0a003d
			public const int mr_cast_button_disconnected = 2131361853;

			// aapt resource value: 0x7f0a003e
			public const int mr_chooser_searching = 2131361854;

			// aapt resource value: 0x7f0a003f
			public const int mr_chooser_title = 2131361855;

			// aapt resource value: 0x7f0a0040
			public const int mr_controller_album_art = 2131361856;

			// aapt resource value: 0x7f0a0041
			public const int mr_controller_casting_screen = 2131361857;

			// aapt resource value: 0x7f0a0042
			public const int mr_controller_close_description = 2131361858;

			// aapt resource value: 0x7f0a0043
			public const int mr_controller_collapse_group = 2131361859;

			// aapt resource value: 0x7f0a0044
			public const int mr_controller_disconnect = 2131361860;

			// aapt resource value: 0x7f0a0045
			public const int mr_controller_expand_group = 2131361861;

			// aapt resource value: 0x7f0a0046
			public const int mr_controller_no_info_available = 2131361862;

			// aapt resource value: 0x7f0a0047
			public const int mr_controller_no_media_selected = 2131361863;

			// aapt resource value: 0x7f0a0048
			public const int mr_controller_pause = 2131361864;

			// aapt resource value: 0x7f0a0049
			public const int mr_controller_play = 2131361865;

			// aapt resource value: 0x7f0a004a
			public const int mr_controller_stop_casting = 2131361866;

			// aapt resource value: 0x7f0a004e
			public const int mr_controller_stop = 2131361870;

			// aapt resource value: 0x7f0a004b
			public const int mr_controller_volume_slider = 2131361867;

			// aapt resource value: 0x7f0a004c
			public const int mr_system_route_name = 2131361868;

			// aapt resource value: 0x7f0a004d
			public const int mr_user_route_category_name = 2131361869;

			// aapt resource value: 0x7f0a008f
			public const int newPassword = 2131361935;

			// aapt resource value: 0x7f0a008a
			public const int passwordManagement = 2131361930;

			// aapt resource value: 0x7f0a0073
			public const int password_toggle_content_description = 2131361907;

			// aapt resource value: 0x7f0a0074
			public const int path_password_eye = 2131361908;

			// aapt resource value: 0x7f0a0075
			public const int path_password_eye_mask_strike_through = 2131361909;

			// aapt resource value: 0x7f0a0076
			public const int path_password_eye_mask_visible = 2131361910;

			// aapt resource value: 0x7f0a0077
			public const int path_password_strike_through = 2131361911;

			// aapt resource value: 0x7f0a0001
			public const int place_autocomplete_clear_button = 2131361793;

			// aapt resource value: 0x7f0a0000
			public const int place_autocomplete_search_hint = 2131361792;

			// aapt resource value: 0x7f0a008b
			public const int profile = 2131361931;

			// aapt resource value: 0x7f0a0084
			public const int projectsTitle = 2131361924;
			
			// aapt resource value: 0x7f0a0086
			public const int quotesTitle = 2131361926;

			// aapt resource value: 0x7f0a008c
			public const int rates = 2131361932;
			// aapt resource value: 0x7f0a007d
			public const int repairOrdersTitle = 2131361917;

			// aapt resource value: 0x7f0a0090
			public const int resetPassword = 2131361936;

			// aapt resource value: 0x7f0a0080
			public const int schedulesTitle = 2131361920;

			// aapt resource value: 0x7f0a0062
			public const int search_menu_title = 2131361890;

			// aapt resource value: 0x7f0a007e
			public const int settingsTitle = 2131361918;

			// aapt resource value: 0x7f0a007b
			public const int signInGoogle = 2131361915;

			// aapt resource value: 0x7f0a0063
			public const int status_bar_notification_info_overflow = 2131361891;

			// aapt resource value: 0x7f0a0087
			public const int techAssignmentsTitle = 2131361927;


			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
