#pragma warning disable 1591

namespace ValroNix.Droid {
    
    
    public partial class Resource {
        
        public partial class Id {
            public const int About_Copyright = 2131558539;
            
            public const int About_PrivacyPolicy = 2131558541;
            
            public const int About_TermsOfUse = 2131558540;
            
            public const int About_ThirdPartyStatement = 2131558542;
            
            public const int About_Version = 2131558538;
            
            public const int AccountingHomeCell_Details = 2131558545;
            
            public const int AccountingHomeCell_Title = 2131558544;
            
            public const int AccountingHome_List = 2131558543;
            
            public const int ActionLayout_Count_Badge = 2131558548;
            
            public const int ActionLayout_Count_Container = 2131558546;
            
            public const int ActionLayout_Count_Icon = 2131558547;
            
            public const int AddEditInvoice_CustomerDiscount = 2131558983;
            
            public const int AddEditInvoice_InvoiceAmount = 2131558982;
            
            public const int AddEditInvoice_InvoiceNumber = 2131558981;
            
            public const int AddEditInvoice_ProgressBar = 2131558980;
            
            public const int AddEditQuote_AddContactButton = 2131559269;
            
            public const int AddEditQuote_AddEstimateButton = 2131559272;
            
            public const int AddEditQuote_BottomButtonGroup = 2131559274;
            
            public const int AddEditQuote_Contact = 2131559270;
            
            public const int AddEditQuote_ContactHeader = 2131559268;
            
            public const int AddEditQuote_ContactInputGroup = 2131559267;
            
            public const int AddEditQuote_CreateInvoiceButton = 2131559276;
            
            public const int AddEditQuote_EditPerCarButton = 2131559280;
            
            public const int AddEditQuote_EmailQuoteButton = 2131559277;
            
            public const int AddEditQuote_EstimateList = 2131559282;
            
            public const int AddEditQuote_EstimateListHeader = 2131559273;
            
            public const int AddEditQuote_EstimateListHeaderGroup = 2131559271;
            
            public const int AddEditQuote_PreviewQuoteButton = 2131559275;
            
            public const int AddEditQuote_ProgressBar = 2131559266;
            
            public const int AddEditQuote_Signatures = 2131559281;
            
            public const int AddEditQuote_TotalPrice = 2131559279;
            
            public const int AddEditQuote_TotalPriceGroup = 2131559278;
            
            public const int AddNewPart_BodyLaborHours = 2131559411;
            
            public const int AddNewPart_BodyLaborHoursDecrease = 2131559412;
            
            public const int AddNewPart_BodyLaborHoursIncrease = 2131559413;
            
            public const int AddNewPart_BodyRateHours = 2131559419;
            
            public const int AddNewPart_LaborHours = 2131559455;
            
            public const int AddNewPart_LaborHoursDecrease = 2131558854;
            
            public const int AddNewPart_LaborHoursIncrease = 2131558855;
            
            public const int AddNewPart_Name = 2131559406;
            
            public const int AddNewPart_PaintLaborHours = 2131559414;
            
            public const int AddNewPart_PaintLaborHoursDecrease = 2131559415;
            
            public const int AddNewPart_PaintLaborHoursIncrease = 2131559416;
            
            public const int AddNewPart_PaintRateHours = 2131559422;
            
            public const int AddNewPart_PerPartCost = 2131559423;
            
            public const int AddNewPart_Price = 2131559410;
            
            public const int AddNewPart_Quantity = 2131559408;
            
            public const int AddNewPart_RateHours = 2131559456;
            
            public const int AddNewPart_SelectATemplate = 2131559405;
            
            public const int AddUsers_FirstName = 2131559463;
            
            public const int AddUsers_Invite = 2131559468;
            
            public const int AddUsers_LastName = 2131559464;
            
            public const int AddUsers_NewUsersAddress = 2131559465;
            
            public const int AddUsers_ReenterUserEmail = 2131559466;
            
            public const int AddUsers_acceptTermsAndConditions = 2131559467;
            
            public const int AddUsers_loading = 2131559462;
            
            public const int BarcodeScanner_Overlay_MainLayout = 2131558549;
            
            public const int BarcodeScanner_Overlay_ScanLine_Landscape = 2131558551;
            
            public const int BarcodeScanner_Overlay_ScanLine_Portrait = 2131558550;
            
            public const int Bill_CardNumber = 2131559471;
            
            public const int Bill_CardType = 2131559470;
            
            public const int Bill_ExpArea = 2131559472;
            
            public const int Bill_ExpMonth = 2131559473;
            
            public const int Bill_ExpYear = 2131559474;
            
            public const int Bill_SecurityCode = 2131559475;
            
            public const int Bill_loading = 2131559469;
            
            public const int CommissionConventionalItemsList_Cell_Item = 2131558568;
            
            public const int CommissionConventionalItemsList_Instructions = 2131558566;
            
            public const int CommissionConventionalItemsList_ListView = 2131558567;
            
            public const int CommissionConventionalItemsList_ProgressBar = 2131558565;
            
            public const int CommissionEstimate_AssignRemainder = 2131558575;
            
            public const int CommissionEstimate_CommissionPercentRemaining = 2131558576;
            
            public const int CommissionEstimate_NameLabel = 2131558570;
            
            public const int CommissionEstimate_ProgressBar = 2131558569;
            
            public const int CommissionEstimate_TechCommissionPercent = 2131558577;
            
            public const int CommissionEstimate_TechCommissionTotal = 2131558578;
            
            public const int CommissionEstimate_WorkCompletedAmount = 2131558574;
            
            public const int CommissionEstimate_WorkCompletedAmountLabel = 2131558573;
            
            public const int CommissionEstimate_WorkCompletedPercent = 2131558572;
            
            public const int CommissionEstimate_WorkCompletedPercentLabel = 2131558571;
            
            public const int CommissionList_ByEstimateButton = 2131558582;
            
            public const int CommissionList_ByPanelButton = 2131558583;
            
            public const int CommissionList_CommissionRemaining = 2131558590;
            
            public const int CommissionList_GrossButton = 2131558585;
            
            public const int CommissionList_List = 2131558591;
            
            public const int CommissionList_NetButton = 2131558586;
            
            public const int CommissionList_ProgressBar = 2131558579;
            
            public const int CommissionList_SplitEvenlyCheckBox = 2131558588;
            
            public const int CommissionList_SplitEvenlyCheckBoxLabel = 2131558589;
            
            public const int CommissionList_ThirdRowGroup = 2131558587;
            
            public const int CommissionList_ToggleButtonGroup = 2131558580;
            
            public const int CommissionList_TogglePaymentGroup = 2131558584;
            
            public const int CommissionList_TotalPriceGroup = 2131558581;
            
            public const int CommissionPanelListContainer_Container = 2131558596;
            
            public const int CommissionPanelList_Cell_Item = 2131558595;
            
            public const int CommissionPanelList_Instructions = 2131558593;
            
            public const int CommissionPanelList_ListView = 2131558594;
            
            public const int CommissionPanelList_ProgressBar = 2131558592;
            
            public const int CommissionTechList_Cell_AccountName = 2131558597;
            
            public const int CommissionTechList_Cell_CommissionPercent = 2131558599;
            
            public const int CommissionTechList_Cell_Payment = 2131558600;
            
            public const int CommissionTechList_Cell_Value = 2131558598;
            
            public const int Contact_BillingAddress1 = 2131558609;
            
            public const int Contact_BillingAddress2 = 2131558610;
            
            public const int Contact_BillingCity = 2131558611;
            
            public const int Contact_BillingState = 2131558612;
            
            public const int Contact_BillingZip = 2131558613;
            
            public const int Contact_Company = 2131558604;
            
            public const int Contact_Discount = 2131558616;
            
            public const int Contact_DiscountsHeader = 2131558614;
            
            public const int Contact_EmailAddress = 2131558605;
            
            public const int Contact_FirstName = 2131558602;
            
            public const int Contact_LastName = 2131558603;
            
            public const int Contact_Name = 2131558622;
            
            public const int Contact_Phone = 2131558623;
            
            public const int Contact_PhoneOther = 2131558607;
            
            public const int Contact_PhonePrimary = 2131558606;
            
            public const int Contact_Type = 2131558615;
            
            public const int CreateNewAccount_CompanyHeader = 2131558646;
            
            public const int CreateNewAccount_MoreInfoButton = 2131558657;
            
            public const int CreateNewAccount_MoreInfoGroup = 2131558645;
            
            public const int CreateNewAccount_NewPassword_password = 2131558663;
            
            public const int CreateNewAccount_NewPassword_passwordConfirm = 2131558664;
            
            public const int CreateNewAccount_NewPassword_startTrial = 2131558665;
            
            public const int CreateNewAccount_NewPassword_startUsingApplication = 2131558666;
            
            public const int CreateNewAccount_acceptTermsAndConditions = 2131558659;
            
            public const int CreateNewAccount_addressHeader = 2131558648;
            
            public const int CreateNewAccount_cellPhone = 2131558655;
            
            public const int CreateNewAccount_city = 2131558651;
            
            public const int CreateNewAccount_companyName = 2131558647;
            
            public const int CreateNewAccount_confirmEmailAddress = 2131558641;
            
            public const int CreateNewAccount_contactHeader = 2131558654;
            
            public const int CreateNewAccount_contentContainer = 2131558636;
            
            public const int CreateNewAccount_create = 2131558661;
            
            public const int CreateNewAccount_emailAddress = 2131558640;
            
            public const int CreateNewAccount_firstName = 2131558638;
            
            public const int CreateNewAccount_lastName = 2131558639;
            
            public const int CreateNewAccount_mainScroll = 2131558635;
            
            public const int CreateNewAccount_nameHeader = 2131558637;
            
            public const int CreateNewAccount_otherPhone = 2131558656;
            
            public const int CreateNewAccount_password = 2131558643;
            
            public const int CreateNewAccount_passwordConfirm = 2131558644;
            
            public const int CreateNewAccount_passwordHeader = 2131558642;
            
            public const int CreateNewAccount_state = 2131558652;
            
            public const int CreateNewAccount_streetAddress1 = 2131558649;
            
            public const int CreateNewAccount_streetAddress2 = 2131558650;
            
            public const int CreateNewAccount_termsAndConditions = 2131558660;
            
            public const int CreateNewAccount_termsContainer = 2131558658;
            
            public const int CreateNewAccount_trialInformation = 2131558662;
            
            public const int CreateNewAccount_zip = 2131558653;
            
            public const int DefaultRates_AccountingContainer = 2131559487;
            
            public const int DefaultRates_AccountingHeader = 2131559488;
            
            public const int DefaultRates_DaysUntilLateInvoice = 2131559489;
            
            public const int DefaultRates_DefaultLaborRate = 2131559481;
            
            public const int DefaultRates_DefaultLaborTaxRate = 2131559486;
            
            public const int DefaultRates_DefaultMatrix = 2131559480;
            
            public const int DefaultRates_DefaultMatrixLabel = 2131559479;
            
            public const int DefaultRates_DefaultPMRate = 2131559483;
            
            public const int DefaultRates_DefaultPaintRate = 2131559482;
            
            public const int DefaultRates_DefaultTaxLabor = 2131559485;
            
            public const int DefaultRates_DefaultTaxRate = 2131559484;
            
            public const int DefaultRates_InvoiceStartingNumber = 2131559490;
            
            public const int DefaultRates_MainBackgroundLayout = 2131559477;
            
            public const int DefaultRates_ProgressBar = 2131559478;
            
            public const int DefaultRates_QuoteStartingNumber = 2131559491;
            
            public const int DiscountRentarelRepairsGroup = 2131559335;
            
            public const int EditNewInvoice_InputGroup = 2131558986;
            
            public const int EditNewInvoice_InvoiceDiscount = 2131558989;
            
            public const int EditNewInvoice_InvoiceNumber = 2131558987;
            
            public const int EditNewInvoice_InvoiceTotalPrice = 2131558988;
            
            public const int EditNewInvoice_PdfPreview = 2131558990;
            
            public const int EditNewInvoice_ProgressBar = 2131558985;
            
            public const int EditPerVehicleCost_Cost = 2131559284;
            
            public const int EditPerVehicleCost_CostHeader = 2131559283;
            
            public const int EditPerVehicleCost_EstimateList = 2131559289;
            
            public const int EditPerVehicleCost_EstimateTotal = 2131559288;
            
            public const int EditPerVehicleCost_EstimateTotalHeader = 2131559287;
            
            public const int EditPerVehicleCost_NewTotal = 2131559286;
            
            public const int EditPerVehicleCost_NewTotalHeader = 2131559285;
            
            public const int EditProjectInvite_AcceptedButton = 2131559202;
            
            public const int EditProjectInvite_DateSent = 2131559200;
            
            public const int EditProjectInvite_InviteMessage = 2131559204;
            
            public const int EditProjectInvite_InviteStatus = 2131559201;
            
            public const int EditProjectInvite_Inviter = 2131559199;
            
            public const int EditProjectInvite_ProgressBar = 2131559196;
            
            public const int EditProjectInvite_Project = 2131559197;
            
            public const int EditProjectInvite_RejectedButton = 2131559203;
            
            public const int EditProjectInvite_ResponseMessage = 2131559205;
            
            public const int EditProjectInvite_Sites = 2131559198;
            
            public const int EmailLogs_EmailHistory = 2131558714;
            
            public const int EmailLogs_Label = 2131558713;
            
            public const int EsimateContacts_List = 2131558708;
            
            public const int EsimateList_List = 2131558904;
            
            public const int EsimateList_ScanVin = 2131558902;
            
            public const int Esimate_ContactsList = 2131558709;
            
            public const int EstimateContact_Discount = 2131558694;
            
            public const int EstimateContact_DiscountsHeader = 2131558693;
            
            public const int EstimateListFilter_FilterByDateContainer = 2131558719;
            
            public const int EstimateListFilter_FilterByDateEnabled = 2131558720;
            
            public const int EstimateListFilter_FilterByDateEndDate = 2131558722;
            
            public const int EstimateListFilter_FilterByDateStartDate = 2131558721;
            
            public const int EstimateListFilter_FilterByDateTitle = 2131558718;
            
            public const int EstimateListFilter_FilterByEstimateStatusContainer = 2131558724;
            
            public const int EstimateListFilter_FilterByEstimateStatusEnabled = 2131558725;
            
            public const int EstimateListFilter_FilterByEstimateStatusTitle = 2131558723;
            
            public const int EstimateListFilter_FilterByEstimator = 2131558743;
            
            public const int EstimateListFilter_FilterByEstimatorContainer = 2131558741;
            
            public const int EstimateListFilter_FilterByEstimatorEnabled = 2131558742;
            
            public const int EstimateListFilter_FilterByEstimatorTitle = 2131558740;
            
            public const int EstimateListFilter_FilterByProjectSiteContainer = 2131558732;
            
            public const int EstimateListFilter_FilterByProjectSiteEnabled = 2131558733;
            
            public const int EstimateListFilter_FilterByProjectSiteTitle = 2131558731;
            
            public const int EstimateListFilter_FilterByRepairOrderStatusContainer = 2131558728;
            
            public const int EstimateListFilter_FilterByRepairOrderStatusEnabled = 2131558729;
            
            public const int EstimateListFilter_FilterByRepairOrderStatusTitle = 2131558727;
            
            public const int EstimateListFilter_FilterBySupplementsContainer = 2131558737;
            
            public const int EstimateListFilter_FilterBySupplementsEnabled = 2131558738;
            
            public const int EstimateListFilter_FilterBySupplementsTitle = 2131558736;
            
            public const int EstimateListFilter_FilterByTextView = 2131558739;
            
            public const int EstimateListFilter_Loading = 2131558715;
            
            public const int EstimateListFilter_PrimaryLayout = 2131558717;
            
            public const int EstimateListFilter_ScrollView = 2131558716;
            
            public const int EstimateListFilter_SelectProjectAndSite = 2131558735;
            
            public const int EstimateListFilter_SelectedEstimateStatus = 2131558726;
            
            public const int EstimateListFilter_SelectedProjectAndSite = 2131558734;
            
            public const int EstimateListFilter_SelectedRepairOrderStatus = 2131558730;
            
            public const int EstimateListFooter_pbLoadMore = 2131558935;
            
            public const int EstimateList_CondensedCell_Name = 2131558915;
            
            public const int EstimateList_CondensedCell_Price = 2131558914;
            
            public const int EstimateList_CondensedCell_RootLayout = 2131558913;
            
            public const int EstimateList_EstimateListSummaryCell_InvoiceNumber = 2131558925;
            
            public const int EstimateList_EstimateListSummaryCell_PaidInvoiceNumber = 2131558922;
            
            public const int EstimateList_EstimateListSummaryCell_PrimaryContact = 2131558920;
            
            public const int EstimateList_EstimateListSummaryCell_ProjectSite = 2131558927;
            
            public const int EstimateList_EstimateListSummaryCell_ROStatus = 2131558923;
            
            public const int EstimateList_EstimateListSummaryCell_Status = 2131558926;
            
            public const int EstimateList_EstimateListSummaryCell_Supplement = 2131558924;
            
            public const int EstimateList_EstimateListSummaryCell_TechAssigned = 2131558928;
            
            public const int EstimateList_EstimateListSummaryCell_TotalPrice = 2131558916;
            
            public const int EstimateList_EstimateListSummaryCell_Vehicle = 2131558918;
            
            public const int EstimateList_EstimateListSummaryCell_VehiclePanel = 2131558917;
            
            public const int EstimateList_EstimateListSummaryCell_Vin = 2131558919;
            
            public const int EstimateList_EstimateListSummaryCell_WrittenBy = 2131558921;
            
            public const int EstimateList_ListBackground = 2131558903;
            
            public const int EstimateList_SelectableCell_CheckBox = 2131558931;
            
            public const int EstimateList_SelectableCell_CompanyOrContactName = 2131558934;
            
            public const int EstimateList_SelectableCell_Name = 2131558933;
            
            public const int EstimateList_SelectableCell_Price = 2131558932;
            
            public const int EstimateList_searchbox = 2131558900;
            
            public const int EstimateList_searchbox_clear = 2131558901;
            
            public const int EstimateList_searchbox_frame = 2131558899;
            
            public const int EstimateRENTARELOperation_container = 2131558775;
            
            public const int EstimateRENTARELOperation_loading = 2131558773;
            
            public const int EstimatePhoto_AddAnother = 2131558817;
            
            public const int EstimatePhoto_CameraArea = 2131558813;
            
            public const int EstimatePhoto_DMark = 2131558825;
            
            public const int EstimatePhoto_DrawingImageView = 2131558814;
            
            public const int EstimatePhoto_HMark = 2131558827;
            
            public const int EstimatePhoto_Pencil = 2131558821;
            
            public const int EstimatePhoto_PencilArea = 2131558819;
            
            public const int EstimatePhoto_RelatedDamage = 2131558830;
            
            public const int EstimatePhoto_RelatedDamageLabel = 2131558829;
            
            public const int EstimatePhoto_Retake = 2131558815;
            
            public const int EstimatePhoto_SMark = 2131558823;
            
            public const int EstimatePhoto_Undo = 2131558816;
            
            public const int EstimateRates_pmRate = 2131558843;
            
            public const int Estimate_AddOns_EmptyListMessage = 2131558697;
            
            public const int Estimate_AddOns_ListView = 2131558696;
            
            public const int Estimate_AddOns_ProgressBar = 2131558695;
            
            public const int Estimate_BillingAddressHeader = 2131558688;
            
            public const int Estimate_City = 2131558690;
            
            public const int Estimate_EmailAddress = 2131558684;
            
            public const int Estimate_PhoneOther = 2131558686;
            
            public const int Estimate_PhonePrimary = 2131558685;
            
            public const int Estimate_ProjectSiteFilter_Loading = 2131558834;
            
            public const int Estimate_ProjectSiteFilter_ProjectSelection = 2131558835;
            
            public const int Estimate_ProjectSiteFilter_SiteList = 2131558836;
            
            public const int Estimate_ProjectSiteSelection_ProjectSelection = 2131558837;
            
            public const int Estimate_REPLList_EmptyListMessage = 2131558868;
            
            public const int Estimate_REPLList_ListView = 2131558867;
            
            public const int Estimate_REPLList_ProgressBar = 2131558866;
            
            public const int Estimate_RIList_EmptyListMessage = 2131558872;
            
            public const int Estimate_RIList_ListView = 2131558871;
            
            public const int Estimate_RIList_ProgressBar = 2131558870;
            
            public const int Estimate_RepairOperation_SUBL_Description = 2131558851;
            
            public const int Estimate_RepairOperation_SUBL_LaborHours = 2131558853;
            
            public const int Estimate_RepairOperation_SUBL_Price = 2131558856;
            
            public const int Estimate_State = 2131558691;
            
            public const int Estimate_StreetAddress1 = 2131558687;
            
            public const int Estimate_StreetAddress2 = 2131558689;
            
            public const int Estimate_ViewEstimateReport_Loading = 2131558896;
            
            public const int Estimate_ViewEstimateReport_header = 2131558893;
            
            public const int Estimate_ViewEstimateReport_includePhotos = 2131558894;
            
            public const int Estimate_ViewEstimateReport_webView = 2131558895;
            
            public const int Estimate_Zip = 2131558692;
            
            public const int Estimate_loading = 2131558905;
            
            public const int Estimate_newContact_Company = 2131558683;
            
            public const int Estimate_newContact_FirstName = 2131558681;
            
            public const int Estimate_newContact_LastName = 2131558682;
            
            public const int Feedback_Loading = 2131558977;
            
            public const int Feedback_webView = 2131558976;
            
            public const int FloatLabeledSpinner_EditText = 2131558978;
            
            public const int FloatLabeledSpinner_Spinner = 2131558979;
            
            public const int Insurance_MoreEditsGroup = 2131558750;
            
            public const int Insurance_additionalInfoButton = 2131558749;
            
            public const int Insurance_claimNumber = 2131558746;
            
            public const int Insurance_dateOfLoss = 2131558747;
            
            public const int Insurance_deductable = 2131558748;
            
            public const int Insurance_insuranceAgent = 2131558753;
            
            public const int Insurance_insuranceCompany = 2131558745;
            
            public const int Insurance_mainLayout = 2131558744;
            
            public const int Insurance_policyNumber = 2131558752;
            
            public const int Insurance_prePaidAmount = 2131558751;
            
            public const int Insurance_typeOfLoss = 2131558754;
            
            public const int InvoiceDetails_BottomButtons = 2131559014;
            
            public const int InvoiceDetails_DaysUntilDue = 2131559010;
            
            public const int InvoiceDetails_DueDate = 2131559009;
            
            public const int InvoiceDetails_DueLabel = 2131559008;
            
            public const int InvoiceDetails_FirstRowButtons = 2131559001;
            
            public const int InvoiceDetails_FourthRowText = 2131559011;
            
            public const int InvoiceDetails_PaidInFull = 2131559002;
            
            public const int InvoiceDetails_Preview = 2131558984;
            
            public const int InvoiceDetails_ProgressBar = 2131559000;
            
            public const int InvoiceDetails_ReSendInvoice = 2131559004;
            
            public const int InvoiceDetails_RemainingPrice = 2131559013;
            
            public const int InvoiceDetails_SentDate = 2131559007;
            
            public const int InvoiceDetails_SentLabel = 2131559006;
            
            public const int InvoiceDetails_SplitPayment = 2131559003;
            
            public const int InvoiceDetails_ThirdRowText = 2131559005;
            
            public const int InvoiceDetails_TotalPrice = 2131559012;
            
            public const int InvoiceDetails_ViewEstimate = 2131559016;
            
            public const int InvoiceDetails_Void = 2131559015;
            
            public const int InvoiceListCell_InfoGroup = 2131559029;
            
            public const int InvoiceListCell_Name = 2131559032;
            
            public const int InvoiceListCell_Number = 2131559031;
            
            public const int InvoiceListCell_PartialPayment = 2131559034;
            
            public const int InvoiceListCell_Price = 2131559030;
            
            public const int InvoiceListCell_SentStatus = 2131559035;
            
            public const int InvoiceListCell_Vehicle = 2131559033;
            
            public const int InvoiceList_LateInvoices = 2131559027;
            
            public const int InvoiceList_LateInvoicesHeader = 2131559026;
            
            public const int InvoiceList_List = 2131559028;
            
            public const int InvoiceList_OpenInvoices = 2131559025;
            
            public const int InvoiceList_OpenInvoicesHeader = 2131559024;
            
            public const int InvoiceList_ProgressBar = 2131559017;
            
            public const int InvoiceList_SearchBox = 2131559019;
            
            public const int InvoiceList_SearchClear = 2131559020;
            
            public const int InvoiceList_SearchGroup = 2131559018;
            
            public const int InvoiceList_ShowAllInvoicesButton = 2131559023;
            
            public const int InvoiceList_ShowOpenInvoicesButton = 2131559022;
            
            public const int InvoiceList_TopGroup = 2131559021;
            
            public const int InvoicePanels_Cell_CheckBox = 2131559044;
            
            public const int InvoicePanels_Cell_Price = 2131559043;
            
            public const int InvoicePanels_EmptyListMessage = 2131559041;
            
            public const int InvoicePanels_Instructions = 2131559038;
            
            public const int InvoicePanels_ListView = 2131559042;
            
            public const int InvoicePanels_MainGroup = 2131559037;
            
            public const int InvoicePanels_RentarelOnly = 2131559039;
            
            public const int InvoicePanels_ProgressBar = 2131559036;
            
            public const int InvoicePanels_ShowConv = 2131559040;
            
            public const int LaborArea = 2131558779;
            
            public const int LaborOnlyArea = 2131558788;
            
            public const int Login_createNewAccount = 2131559055;
            
            public const int Login_facebook = 2131559057;
            
            public const int Login_forgotPassword = 2131559054;
            
            public const int Login_google = 2131559056;
            
            public const int Login_loading = 2131558634;
            
            public const int Login_login = 2131559053;
            
            public const int Login_password = 2131559052;
            
            public const int Login_rentarelLogo = 2131559050;
            
            public const int Login_username = 2131559051;
            
            public const int Login_version = 2131559058;
            
            public const int ManageProfile_addressHeader = 2131559066;
            
            public const int ManageProfile_cellPhone = 2131559079;
            
            public const int ManageProfile_city = 2131559069;
            
            public const int ManageProfile_companyName = 2131559064;
            
            public const int ManageProfile_contactHeader = 2131559078;
            
            public const int ManageProfile_contentContainer = 2131559061;
            
            public const int ManageProfile_currentAddressHeader = 2131559072;
            
            public const int ManageProfile_currentCity = 2131559075;
            
            public const int ManageProfile_currentState = 2131559076;
            
            public const int ManageProfile_currentStreetAddress1 = 2131559073;
            
            public const int ManageProfile_currentStreetAddress2 = 2131559074;
            
            public const int ManageProfile_currentZip = 2131559077;
            
            public const int ManageProfile_fedId = 2131559065;
            
            public const int ManageProfile_firstName = 2131559062;
            
            public const int ManageProfile_lastName = 2131559063;
            
            public const int ManageProfile_mainScroll = 2131559060;
            
            public const int ManageProfile_nameHeader = 2131558608;
            
            public const int ManageProfile_otherPhone = 2131559080;
            
            public const int ManageProfile_state = 2131559070;
            
            public const int ManageProfile_streetAddress1 = 2131559067;
            
            public const int ManageProfile_streetAddress2 = 2131559068;
            
            public const int ManageProfile_zip = 2131559071;
            
            public const int NewPassword_confirmPassword = 2131559145;
            
            public const int NewPassword_loading = 2131559143;
            
            public const int NewPassword_password = 2131559144;
            
            public const int NewPassword_passwordRequirements = 2131559146;
            
            public const int NewPassword_setPassword = 2131559147;
            
            public const int OversizeGroup = 2131559330;
            
            public const int RENTARELMenu_ClearButton = 2131558767;
            
            public const int RENTARELMenu_Header = 2131558765;
            
            public const int RENTARELMenu_NoDamageCheckBox = 2131558766;
            
            public const int RENTARELOperation_Cost = 2131558793;
            
            public const int RENTARELOperation_TotalAddon = 2131558796;
            
            public const int RENTARELOperation_TotalAddonAmount = 2131558801;
            
            public const int RENTARELOperation_TotalRENTAREL = 2131558795;
            
            public const int RENTARELOperation_TotalRENTARELAmount = 2131558799;
            
            public const int RENTARELOperation_TotalREPL = 2131558798;
            
            public const int RENTARELOperation_TotalREPLAmount = 2131558803;
            
            public const int RENTARELOperation_TotalRI = 2131558797;
            
            public const int RENTARELOperation_TotalRIAmount = 2131558802;
            
            public const int RENTARELPanelSelection_Center = 2131558805;
            
            public const int RENTARELPanelSelection_Container = 2131558807;
            
            public const int RENTARELPanelSelection_Left = 2131558804;
            
            public const int RENTARELPanelSelection_Right = 2131558806;
            
            public const int RENTARELType_Title = 2131558811;
            
            public const int RENTARELUser_Email = 2131559170;
            
            public const int RENTARELUser_Name = 2131559169;
            
            public const int RENTARELUser_Phone = 2131559171;
            
            public const int RENTAREL_ConventionalRepairSwitch = 2131558790;
            
            public const int RENTAREL_LaborHours = 2131558791;
            
            public const int RENTAREL_LaborRate = 2131558789;
            
            public const int RENTAREL_OversizeLabel = 2131558785;
            
            public const int RENTAREL_OversizePicker = 2131558786;
            
            public const int RENTAREL_OversizeTotalPrice = 2131558787;
            
            public const int RENTAREL_PriceOverride = 2131558794;
            
            public const int RENTAREL_PuchToPaintSwitch = 2131558792;
            
            public const int RENTAREL_SeverityLabel = 2131558781;
            
            public const int RENTAREL_SeverityPicker = 2131558782;
            
            public const int RENTAREL_SizeLabel = 2131558783;
            
            public const int RENTAREL_SizePicker = 2131558784;
            
            public const int RENTAREL_TotalCost = 2131558800;
            
            public const int RENTAREL_WarningBanner = 2131558774;
            
            public const int PaidInFullList_Cell_AmountUnpaid = 2131559140;
            
            public const int PaidInFullList_Cell_Check = 2131559138;
            
            public const int PaidInFullList_Cell_ContactName = 2131559141;
            
            public const int PaidInFullList_Cell_InvoiceNumber = 2131559139;
            
            public const int PaidInFullList_Cell_VehicleInfo = 2131559142;
            
            public const int PaidInFullList_ListView = 2131559137;
            
            public const int PaidInFullList_ProgressBar = 2131559136;
            
            public const int PayableList_Cell_Amount = 2131559165;
            
            public const int PayableList_Cell_DueDate = 2131559164;
            
            public const int PayableList_Cell_Name = 2131559163;
            
            public const int PayableList_Cell_Number = 2131559162;
            
            public const int PayableList_LatePayables = 2131559160;
            
            public const int PayableList_LatePayablesHeader = 2131559159;
            
            public const int PayableList_List = 2131559161;
            
            public const int PayableList_OpenPayables = 2131559158;
            
            public const int PayableList_OpenPayablesHeader = 2131559157;
            
            public const int PayableList_ProgressBar = 2131559150;
            
            public const int PayableList_SearchBox = 2131559152;
            
            public const int PayableList_SearchClear = 2131559153;
            
            public const int PayableList_SearchGroup = 2131559151;
            
            public const int PayableList_ShowAllPayables = 2131559156;
            
            public const int PayableList_ShowOpenPayables = 2131559155;
            
            public const int PayableList_TopGroup = 2131559154;
            
            public const int Payable_ViewPayable_loading = 2131559149;
            
            public const int Payable_ViewPayable_webView = 2131559148;
            
            public const int ProjectContainer_Container = 2131559206;
            
            public const int ProjectContainer_Tab = 2131559207;
            
            public const int ProjectInviteList_EmptyListMessage = 2131559215;
            
            public const int ProjectInviteList_List = 2131559214;
            
            public const int ProjectInviteList_ProgressBar = 2131559213;
            
            public const int ProjectInvite_Cell_Project = 2131559188;
            
            public const int ProjectInvite_Cell_Site = 2131559189;
            
            public const int ProjectList_EmptyListMessage = 2131559218;
            
            public const int ProjectSelectableCell_Address = 2131559186;
            
            public const int ProjectSelectableCell_CheckBox = 2131559187;
            
            public const int ProjectSelectableCell_Name = 2131559185;
            
            public const int ProjectSiteSelection_SiteList = 2131558838;
            
            public const int ProjectSiteUser_Cell_Pending = 2131559248;
            
            public const int ProjectSiteUser_Right_Container = 2131559245;
            
            public const int ProjectSiteUsers_ViewUserInRadius_MapMarker_Text = 2131559265;
            
            public const int Project_Cell_Name = 2131559183;
            
            public const int Project_Cell_Site_Count = 2131559184;
            
            public const int ProjectsSiteUsers_SelectUserInRadius_Map = 2131559264;
            
            public const int Projects_AddEditProject_Epicenter = 2131559193;
            
            public const int Projects_AddEditProject_Loading = 2131559195;
            
            public const int Projects_AddEditProject_Map = 2131559194;
            
            public const int Projects_AddEditProject_ProjectTitle = 2131559190;
            
            public const int Projects_AddEditProject_Radius = 2131559191;
            
            public const int Projects_AddEditProject_Search = 2131559192;
            
            public const int Projects_ProjectHome_ButtonGroup = 2131559209;
            
            public const int Projects_ProjectHome_Estimates = 2131559212;
            
            public const int Projects_ProjectHome_Map = 2131559208;
            
            public const int Projects_ProjectHome_Sites = 2131559210;
            
            public const int Projects_ProjectHome_Users = 2131559211;
            
            public const int QuoteEstimateSelectList_List = 2131559294;
            
            public const int QuoteEstimateSelectList_ProgressBar = 2131559290;
            
            public const int QuoteEstimateSelectList_SearchBox = 2131559292;
            
            public const int QuoteEstimateSelectList_SearchBoxClear = 2131559293;
            
            public const int QuoteEstimateSelectList_SearchBoxGroup = 2131559291;
            
            public const int QuoteList_AllQuotesButton = 2131559301;
            
            public const int QuoteList_Cell_Name = 2131559304;
            
            public const int QuoteList_Cell_Number = 2131559303;
            
            public const int QuoteList_Cell_TotalPrice = 2131559306;
            
            public const int QuoteList_Cell_VehicleInformation = 2131559305;
            
            public const int QuoteList_List = 2131559302;
            
            public const int QuoteList_OpenQuotesButton = 2131559300;
            
            public const int QuoteList_ProgressBar = 2131559295;
            
            public const int QuoteList_SearchBox = 2131559297;
            
            public const int QuoteList_SearchClear = 2131559298;
            
            public const int QuoteList_SearchGroup = 2131559296;
            
            public const int QuoteList_SectionHeader_Title = 2131559307;
            
            public const int QuoteList_ToggleButtonGroup = 2131559299;
            
            public const int REPLSelectListCell_CheckBox = 2131559386;
            
            public const int REPLSelectListCell_LabelHoursLabel = 2131559387;
            
            public const int REPLSelectListCell_LaborHours = 2131559388;
            
            public const int REPLSelectListCell_LaborHoursLabel = 2131559389;
            
            public const int REPLSelectListCell_Name = 2131559385;
            
            public const int REPLSelectList_ListView = 2131559384;
            
            public const int REPLSelectList_ProgressBar = 2131559383;
            
            public const int RISelectListCell_CheckBox = 2131559399;
            
            public const int RISelectListCell_LaborHours = 2131559401;
            
            public const int RISelectListCell_LaborHoursLabel = 2131559400;
            
            public const int RISelectListCell_Name = 2131559398;
            
            public const int RISelectList_ListView = 2131559397;
            
            public const int RISelectList_ProgressBar = 2131559396;
            
            public const int RateMatrixName = 2131558778;
            
            public const int Rates_daysUntilLateInvoice = 2131559496;
            
            public const int Rates_defaultMatrixHeader = 2131558839;
            
            public const int Rates_invoiceStartingNumber = 2131559497;
            
            public const int Rates_laborRate = 2131558841;
            
            public const int Rates_laborTaxRate = 2131558846;
            
            public const int Rates_loading = 2131558848;
            
            public const int Rates_materx = 2131558840;
            
            public const int Rates_paintRate = 2131558842;
            
            public const int Rates_quoteStartingNumber = 2131559498;
            
            public const int Rates_save = 2131558847;
            
            public const int Rates_taxLabor = 2131558845;
            
            public const int Rates_taxRate = 2131558844;
            
            public const int RepairOperationRENTARELContainer_Container = 2131559378;
            
            public const int RepairOperationRENTARELContainer_ContainerTab = 2131559379;
            
            public const int RepairOperation_Compare_Description = 2131559373;
            
            public const int RepairOperation_Compare_Info = 2131559376;
            
            public const int RepairOperation_Compare_IsInternal = 2131559374;
            
            public const int RepairOperation_Compare_IsInternal_Label = 2131559375;
            
            public const int RepairOperation_Compare_Note = 2131559377;
            
            public const int RepairOperation_Compare_Part_Price = 2131559372;
            
            public const int RepairOperation_Compare_Part_Type = 2131559371;
            
            public const int RepairOperation_Compare_loading = 2131559370;
            
            public const int RepairOperations_AddOnLabel = 2131559341;
            
            public const int RepairOperations_AddOnList = 2131559342;
            
            public const int RepairOperations_BlendGroup = 2131559362;
            
            public const int RepairOperations_BlendLabel = 2131559361;
            
            public const int RepairOperations_BlendSwitch = 2131559363;
            
            public const int RepairOperations_BodyLaborCell = 2131559353;
            
            public const int RepairOperations_BodyLaborMinus = 2131559355;
            
            public const int RepairOperations_BodyLaborPlus = 2131559356;
            
            public const int RepairOperations_BodyLaborText = 2131559354;
            
            public const int RepairOperations_ClearPanelButton = 2131559313;
            
            public const int RepairOperations_ComboButton = 2131559317;
            
            public const int RepairOperations_ConventionalButton = 2131559318;
            
            public const int RepairOperations_ConventionalGroup = 2131559351;
            
            public const int RepairOperations_CountLabel = 2131559321;
            
            public const int RepairOperations_CustomREPLOperationButton = 2131559350;
            
            public const int RepairOperations_CustomRIOperationButton = 2131559345;
            
            public const int RepairOperations_DimeButton = 2131559325;
            
            public const int RepairOperations_DiscountRentarelRepairsLabel = 2131559334;
            
            public const int RepairOperations_DoneButton = 2131559368;
            
            public const int RepairOperations_HalfButton = 2131559328;
            
            public const int RepairOperations_HalfPaintLaborLabel = 2131559364;
            
            public const int RepairOperations_NKLButton = 2131559326;
            
            public const int RepairOperations_NoDamageButton = 2131559315;
            
            public const int RepairOperations_NoDamageLabel = 2131559319;
            
            public const int RepairOperations_NoDamageMessageLabel = 2131559309;
            
            public const int RepairOperations_OversizeLabel = 2131559329;
            
            public const int RepairOperations_OversizeMinus = 2131559332;
            
            public const int RepairOperations_OversizePlus = 2131559333;
            
            public const int RepairOperations_OversizeText = 2131559331;
            
            public const int RepairOperations_RENTARELButton = 2131559316;
            
            public const int RepairOperations_RENTARELGroup = 2131559320;
            
            public const int RepairOperations_RENTARELPriceOverrideLabel = 2131559339;
            
            public const int RepairOperations_RENTARELPriceOverrideText = 2131559340;
            
            public const int RepairOperations_PaintLaborCell = 2131559357;
            
            public const int RepairOperations_PaintLaborMinus = 2131559359;
            
            public const int RepairOperations_PaintLaborPlus = 2131559360;
            
            public const int RepairOperations_PaintLaborText = 2131559358;
            
            public const int RepairOperations_RentarelDiscount = 2131559336;
            
            public const int RepairOperations_RentarelDollars = 2131559337;
            
            public const int RepairOperations_RentarelPercentage = 2131559338;
            
            public const int RepairOperations_PriceLabel = 2131559369;
            
            public const int RepairOperations_ProgressBar = 2131559308;
            
            public const int RepairOperations_QTRButton = 2131559327;
            
            public const int RepairOperations_REPLGroup = 2131559346;
            
            public const int RepairOperations_REPLLabel = 2131559347;
            
            public const int RepairOperations_REPLList = 2131559348;
            
            public const int RepairOperations_RILabel = 2131559343;
            
            public const int RepairOperations_RIList = 2131559344;
            
            public const int RepairOperations_RepairPanelLabel = 2131559352;
            
            public const int RepairOperations_ReplacePartsButton = 2131559349;
            
            public const int RepairOperations_SUBLButton = 2131559367;
            
            public const int RepairOperations_SUBLGroup = 2131559365;
            
            public const int RepairOperations_SUBLLabel = 2131559366;
            
            public const int RepairOperations_ScrollView = 2131559311;
            
            public const int RepairOperations_SeverityLayout = 2131559322;
            
            public const int RepairOperations_SizeGroup = 2131559324;
            
            public const int RepairOperations_SizeLabel = 2131559323;
            
            public const int RepairOperations_TopGroup = 2131559312;
            
            public const int RepairOperations_TypeOfDamageLabel = 2131559314;
            
            public const int RepairOperations_WarningBanner = 2131559310;
            
            public const int ReplListViewCell_Check = 2131559380;
            
            public const int ReplListViewCell_EditButton = 2131559382;
            
            public const int ReplListViewCell_NameLabel = 2131559381;
            
            public const int ReplPartEdit_AIMButton = 2131559426;
            
            public const int ReplPartEdit_BodyLaborHoursGroup = 2131559436;
            
            public const int ReplPartEdit_BodyLaborHoursLabel = 2131559435;
            
            public const int ReplPartEdit_BodyLaborHoursMinus = 2131559438;
            
            public const int ReplPartEdit_BodyLaborHoursPlus = 2131559439;
            
            public const int ReplPartEdit_BodyLaborHoursText = 2131559437;
            
            public const int ReplPartEdit_LKQButton = 2131559427;
            
            public const int ReplPartEdit_OEMButton = 2131559425;
            
            public const int ReplPartEdit_PaintLaborHoursGroup = 2131559441;
            
            public const int ReplPartEdit_PaintLaborHoursLabel = 2131559440;
            
            public const int ReplPartEdit_PaintLaborHoursMinus = 2131559443;
            
            public const int ReplPartEdit_PaintLaborHoursPlus = 2131559444;
            
            public const int ReplPartEdit_PaintLaborHoursText = 2131559442;
            
            public const int ReplPartEdit_PriceLabel = 2131559433;
            
            public const int ReplPartEdit_PriceText = 2131559434;
            
            public const int ReplPartEdit_QuantityGroup = 2131559429;
            
            public const int ReplPartEdit_QuantityLabel = 2131559428;
            
            public const int ReplPartEdit_QuantityMinus = 2131559431;
            
            public const int ReplPartEdit_QuantityPlus = 2131559432;
            
            public const int ReplPartEdit_QuantityText = 2131559430;
            
            public const int ReplPartEdit_TypeGroup = 2131559424;
            
            public const int ReplPartSelectView_Check = 2131559447;
            
            public const int ReplPartSelectView_DescriptionLabel = 2131559451;
            
            public const int ReplPartSelectView_LinearLayout = 2131559448;
            
            public const int ReplPartSelectView_NameLabel = 2131559449;
            
            public const int ReplPartSelectView_PriceLabel = 2131559450;
            
            public const int ReplPartSelect_ListView = 2131559446;
            
            public const int ReplPartSelect_ProgressBar = 2131559445;
            
            public const int ResetPassword = 2131559454;
            
            public const int ResetPassword_emailAddress = 2131559453;
            
            public const int ResetPassword_loading = 2131559452;
            
            public const int RiPartSelectViewCell_Check = 2131559392;
            
            public const int RiPartSelectViewCell_LaborHoursLabel = 2131559393;
            
            public const int RiPartSelectViewCell_Minus = 2131559394;
            
            public const int RiPartSelectViewCell_Plus = 2131559395;
            
            public const int RiPartSelectView_ListView = 2131559391;
            
            public const int RiPartSelectView_ProgressBar = 2131559390;
            
            public const int SectionHeader_Title = 2131559458;
            
            public const int SelectEstimateList_EmptyListBackground = 2131558999;
            
            public const int SelectEstimateList_ListView = 2131558998;
            
            public const int SelectEstimateList_ProgressBar = 2131558997;
            
            public const int SettingsCell_Title = 2131559476;
            
            public const int SettingsMenu_List = 2131559495;
            
            public const int Settings_Environment_Button_Change = 2131559494;
            
            public const int Settings_Environment_TextView_ApiName = 2131559493;
            
            public const int Settings_Environment_TextView_ApiUrl = 2131559492;
            
            public const int SeverityCountRow_CenterButton = 2131559403;
            
            public const int SeverityCountRow_LeftButton = 2131559402;
            
            public const int SeverityCountRow_RightButton = 2131559404;
            
            public const int SimpleEstimateCell_Name = 2131559500;
            
            public const int SimpleEstimateCell_Price = 2131559499;
            
            public const int SimpleEstimateCell_TechAssigned = 2131559501;
            
            public const int SingleSelectContact_List = 2131558633;
            
            public const int SingleSelectContact_ProgressBar = 2131558629;
            
            public const int SingleSelectContact_SearchBox = 2131558631;
            
            public const int SingleSelectContact_SearchClear = 2131558632;
            
            public const int SingleSelectContact_SearchGroup = 2131558630;
            
            public const int SiteContactsList_List = 2131559513;
            
            public const int SiteContactsList_ProgressBar = 2131559514;
            
            public const int SiteContacts_ListBackground = 2131559512;
            
            public const int SiteContainer_ViewPager = 2131559515;
            
            public const int SiteList_EmptyListMessage = 2131559519;
            
            public const int SiteList_Users = 2131559517;
            
            public const int SiteRetail_CnpRates = 2131559525;
            
            public const int SiteRetail_FacilityAdminFee = 2131559533;
            
            public const int SiteRetail_FacilityAdminFeeThreshold = 2131559534;
            
            public const int SiteRetail_FacilityFee = 2131559523;
            
            public const int SiteRetail_GrossButton = 2131559521;
            
            public const int SiteRetail_LaborRatesBody = 2131559528;
            
            public const int SiteRetail_LaborRatesPaint = 2131559529;
            
            public const int SiteRetail_NetButton = 2131559522;
            
            public const int SiteRetail_PMRate = 2131559530;
            
            public const int SiteRetail_RiTechnicianRates = 2131559524;
            
            public const int SiteRetail_SalesRep = 2131559527;
            
            public const int SiteRetail_SiteManagerPercent = 2131559526;
            
            public const int SiteRetail_TaxRatesLabor = 2131559532;
            
            public const int SiteRetail_TaxRatesParts = 2131559531;
            
            public const int SiteRetail_TogglePaymentGroup = 2131559520;
            
            public const int SiteWholesale_CnpRates = 2131559574;
            
            public const int SiteWholesale_CnpRatesTypeFlat = 2131559575;
            
            public const int SiteWholesale_CnpRatesTypePercent = 2131559576;
            
            public const int SiteWholesale_FacilityAdminFee = 2131559585;
            
            public const int SiteWholesale_FacilityAdminFeeThreshold = 2131559586;
            
            public const int SiteWholesale_GrossVehiclePriceCar = 2131559535;
            
            public const int SiteWholesale_GrossVehiclePriceCarTypeFlat = 2131559536;
            
            public const int SiteWholesale_GrossVehiclePriceCarTypePercent = 2131559537;
            
            public const int SiteWholesale_GrossVehiclePriceSuv = 2131559538;
            
            public const int SiteWholesale_GrossVehiclePriceSuvTypeFlat = 2131559539;
            
            public const int SiteWholesale_GrossVehiclePriceSuvTypePercent = 2131559540;
            
            public const int SiteWholesale_GrossVehiclePriceTruck = 2131559544;
            
            public const int SiteWholesale_GrossVehiclePriceTruckTypeFlat = 2131559545;
            
            public const int SiteWholesale_GrossVehiclePriceTruckTypePercent = 2131559546;
            
            public const int SiteWholesale_GrossVehiclePriceVan = 2131559541;
            
            public const int SiteWholesale_GrossVehiclePriceVanTypeFlat = 2131559542;
            
            public const int SiteWholesale_GrossVehiclePriceVanTypePercent = 2131559543;
            
            public const int SiteWholesale_LaborRatesBody = 2131559580;
            
            public const int SiteWholesale_LaborRatesPaint = 2131559581;
            
            public const int SiteWholesale_PMRate = 2131559582;
            
            public const int SiteWholesale_RentarelTechnicianRatesCar = 2131559547;
            
            public const int SiteWholesale_RentarelTechnicianRatesSuv = 2131559550;
            
            public const int SiteWholesale_RentarelTechnicianRatesSuvTypeFlat = 2131559551;
            
            public const int SiteWholesale_RentarelTechnicianRatesSuvTypePercent = 2131559552;
            
            public const int SiteWholesale_RentarelTechnicianRatesTruck = 2131559556;
            
            public const int SiteWholesale_RentarelTechnicianRatesTruckTypeFlat = 2131559557;
            
            public const int SiteWholesale_RentarelTechnicianRatesTruckTypePercent = 2131559558;
            
            public const int SiteWholesale_RentarelTechnicianRatesTypeFlat = 2131559548;
            
            public const int SiteWholesale_RentarelTechnicianRatesTypePercent = 2131559549;
            
            public const int SiteWholesale_RentarelTechnicianRatesVan = 2131559553;
            
            public const int SiteWholesale_RentarelTechnicianRatesVanTypeFlat = 2131559554;
            
            public const int SiteWholesale_RentarelTechnicianRatesVanTypePercent = 2131559555;
            
            public const int SiteWholesale_RiTechnicianRatesCar = 2131559559;
            
            public const int SiteWholesale_RiTechnicianRatesSuv = 2131559562;
            
            public const int SiteWholesale_RiTechnicianRatesSuvTypeFlat = 2131559563;
            
            public const int SiteWholesale_RiTechnicianRatesSuvTypePercent = 2131559564;
            
            public const int SiteWholesale_RiTechnicianRatesTruck = 2131559568;
            
            public const int SiteWholesale_RiTechnicianRatesTruckTypeFlat = 2131559569;
            
            public const int SiteWholesale_RiTechnicianRatesTruckTypePercent = 2131559570;
            
            public const int SiteWholesale_RiTechnicianRatesTypeFlat = 2131559560;
            
            public const int SiteWholesale_RiTechnicianRatesTypePercent = 2131559561;
            
            public const int SiteWholesale_RiTechnicianRatesVan = 2131559565;
            
            public const int SiteWholesale_RiTechnicianRatesVanTypeFlat = 2131559566;
            
            public const int SiteWholesale_RiTechnicianRatesVanTypePercent = 2131559567;
            
            public const int SiteWholesale_SalesRepRates = 2131559577;
            
            public const int SiteWholesale_SalesRepRatesTypeFlat = 2131559578;
            
            public const int SiteWholesale_SalesRepRatesTypePercent = 2131559579;
            
            public const int SiteWholesale_SiteManagerRates = 2131559571;
            
            public const int SiteWholesale_SiteManagerRatesTypeFlat = 2131559572;
            
            public const int SiteWholesale_SiteManagerRatesTypePercent = 2131559573;
            
            public const int SiteWholesale_TaxRatesLabor = 2131559584;
            
            public const int SiteWholesale_TaxRatesParts = 2131559583;
            
            public const int Site_Address = 2131559503;
            
            public const int Site_Name = 2131559502;
            
            public const int Sites_ViewSite_Address = 2131559589;
            
            public const int Sites_ViewSite_ButtonGroup = 2131559591;
            
            public const int Sites_ViewSite_Description = 2131559590;
            
            public const int Sites_ViewSite_DetailsContainer = 2131559588;
            
            public const int Sites_ViewSite_Estimates = 2131559592;
            
            public const int Sites_ViewSite_Map = 2131559587;
            
            public const int SplitPayment_InvoiceNumber = 2131559595;
            
            public const int SplitPayment_InvoiceNumberLabel = 2131559594;
            
            public const int SplitPayment_OpeningBalanceAmount = 2131559600;
            
            public const int SplitPayment_OpeningBalanceLabel = 2131559599;
            
            public const int SplitPayment_PaymentAmount = 2131559597;
            
            public const int SplitPayment_PaymentDate = 2131559598;
            
            public const int SplitPayment_PaymentFields = 2131559596;
            
            public const int SplitPayment_PaymentNotes = 2131559604;
            
            public const int SplitPayment_PaymentNotesHistory = 2131559605;
            
            public const int SplitPayment_PaymentNotesLabel = 2131559603;
            
            public const int SplitPayment_ProgressBar = 2131559593;
            
            public const int SplitPayment_RemainingBalanceAmount = 2131559602;
            
            public const int SplitPayment_RemainingBalanceLabel = 2131559601;
            
            public const int Techs_EstimateSelectCell_CheckBox = 2131559616;
            
            public const int Techs_EstimateSelectCell_InvoiceStatus = 2131559617;
            
            public const int Techs_EstimateSelectCell_InvoiceStatusPaid = 2131559615;
            
            public const int Techs_EstimateSelectCell_PrimaryContact = 2131559614;
            
            public const int Techs_EstimateSelectCell_ProjectSite = 2131559621;
            
            public const int Techs_EstimateSelectCell_ROStatus = 2131559618;
            
            public const int Techs_EstimateSelectCell_Status = 2131559620;
            
            public const int Techs_EstimateSelectCell_Supplement = 2131559619;
            
            public const int Techs_EstimateSelectCell_TotalPrice = 2131559613;
            
            public const int Techs_EstimateSelectCell_Vehicle = 2131559612;
            
            public const int Techs_EstimateSelect_Instructions = 2131559607;
            
            public const int Techs_EstimateSelect_ListView = 2131559611;
            
            public const int Techs_EstimateSelect_ProgressBar = 2131559606;
            
            public const int Techs_EstimateSelect_SearchBox = 2131559609;
            
            public const int Techs_EstimateSelect_SearchBoxClear = 2131559610;
            
            public const int Techs_EstimateSelect_SearchBoxGroup = 2131559608;
            
            public const int Techs_SelectableTechAccountListCell_cbItem = 2131559622;
            
            public const int Techs_SelectableTechAccountListCell_textViewRole = 2131559623;
            
            public const int Techs_SelectableTechEstimateListCell_CheckBox = 2131559624;
            
            public const int Techs_SelectableTechEstimateListCell_Name = 2131559626;
            
            public const int Techs_SelectableTechEstimateListCell_Price = 2131559625;
            
            public const int Techs_TechAccountList_Instructions = 2131559628;
            
            public const int Techs_TechAccountList_ListView = 2131559629;
            
            public const int Techs_TechAccountList_ProgressBar = 2131559627;
            
            public const int Techs_TechEstimateList_Instructions = 2131559631;
            
            public const int Techs_TechEstimateList_ListView = 2131559635;
            
            public const int Techs_TechEstimateList_ProgressBar = 2131559630;
            
            public const int Techs_TechEstimateList_SearchBox = 2131559633;
            
            public const int Techs_TechEstimateList_SearchBoxClear = 2131559634;
            
            public const int Techs_TechEstimateList_SearchBoxGroup = 2131559632;
            
            public const int Techs_TechSelectCell_cbItem = 2131559642;
            
            public const int Techs_TechSelect_Instructions = 2131559637;
            
            public const int Techs_TechSelect_ListView = 2131559641;
            
            public const int Techs_TechSelect_ProgressBar = 2131559636;
            
            public const int Techs_TechSelect_SearchBox = 2131559639;
            
            public const int Techs_TechSelect_SearchBoxClear = 2131559640;
            
            public const int Techs_TechSelect_SearchBoxGroup = 2131559638;
            
            public const int Techs_TechVerification_BottomContainer = 2131559648;
            
            public const int Techs_TechVerification_Gross = 2131559651;
            
            public const int Techs_TechVerification_HasBeenAssigned = 2131559646;
            
            public const int Techs_TechVerification_HowSplit = 2131559649;
            
            public const int Techs_TechVerification_ListView = 2131559647;
            
            public const int Techs_TechVerification_Net = 2131559652;
            
            public const int Techs_TechVerification_PaymentType = 2131559650;
            
            public const int Techs_TechVerification_ProgressBar = 2131559644;
            
            public const int Techs_TechVerification_TechName = 2131559645;
            
            public const int Techs_TechVerification_TopContainer = 2131559643;
            
            public const int Vehicle_Cell_Name = 2131559653;
            
            public const int Vehicle_Color = 2131558886;
            
            public const int Vehicle_Decode = 2131558881;
            
            public const int Vehicle_JOB = 2131558890;
            
            public const int Vehicle_Make = 2131558884;
            
            public const int Vehicle_Mileage = 2131558891;
            
            public const int Vehicle_Model = 2131558885;
            
            public const int Vehicle_Plate = 2131558887;
            
            public const int Vehicle_Save = 2131558892;
            
            public const int Vehicle_ScanVin = 2131558879;
            
            public const int Vehicle_State = 2131558888;
            
            public const int Vehicle_Stock = 2131558889;
            
            public const int Vehicle_Type = 2131558882;
            
            public const int Vehicle_VIN = 2131558880;
            
            public const int Vehicle_Year = 2131558883;
            
            public const int action0 = 2131559116;
            
            public const int action_add = 2131559689;
            
            public const int action_addContact = 2131559663;
            
            public const int action_addNote = 2131559677;
            
            public const int action_addNotes = 2131559680;
            
            public const int action_add_to_project_site = 2131559667;
            
            public const int action_apply = 2131559665;
            
            public const int action_assign_techs = 2131559669;
            
            public const int action_bar = 2131558523;
            
            public const int action_bar_activity_content = 2131558401;
            
            public const int action_bar_container = 2131558522;
            
            public const int action_bar_root = 2131558518;
            
            public const int action_bar_spinner = 2131558402;
            
            public const int action_bar_subtitle = 2131558489;
            
            public const int action_bar_title = 2131558488;
            
            public const int action_cancel = 2131559692;
            
            public const int action_container = 2131559113;
            
            public const int action_context_bar = 2131558524;
            
            public const int action_create_repair_order = 2131559666;
            
            public const int action_delete = 2131559671;
            
            public const int action_delete_techs = 2131559670;
            
            public const int action_divider = 2131559120;
            
            public const int action_done = 2131559656;
            
            public const int action_edit = 2131559688;
            
            public const int action_estimate_menu_create_ro = 2131559674;
            
            public const int action_estimate_menu_inspection = 2131559675;
            
            public const int action_estimate_menu_lock = 2131559676;
            
            public const int action_filter = 2131559672;
            
            public const int action_image = 2131559114;
            
            public const int action_importContact = 2131559660;
            
            public const int action_importGlobalContacts = 2131559681;
            
            public const int action_inspection = 2131559678;
            
            public const int action_invite = 2131559690;
            
            public const int action_menu_divider = 2131558403;
            
            public const int action_menu_presenter = 2131558404;
            
            public const int action_mode_bar = 2131558520;
            
            public const int action_mode_bar_stub = 2131558519;
            
            public const int action_mode_close_button = 2131558490;
            
            public const int action_new = 2131559662;
            
            public const int action_next = 2131559687;
            
            public const int action_notes = 2131559679;
            
            public const int action_payinfull = 2131559686;
            
            public const int action_photos = 2131559691;
            
            public const int action_plus = 2131559673;
            
            public const int action_print = 2131559685;
            
            public const int action_raise_hand = 2131559693;
            
            public const int action_remove = 2131559694;
            
            public const int action_remove_from_project_site = 2131559668;
            
            public const int action_save = 2131559658;
            
            public const int action_search = 2131559661;
            
            public const int action_selectall = 2131559659;
            
            public const int action_send = 2131559664;
            
            public const int action_signature = 2131559684;
            
            public const int action_text = 2131559115;
            
            public const int action_unassign = 2131559657;
            
            public const int actions = 2131559129;
            
            public const int activity_chooser_view_content = 2131558491;
            
            public const int @add = 2131558452;
            
            public const int addEditProjectSiteUser_buttonGroup = 2131559224;
            
            public const int addEditProjectSiteUser_cellPhone = 2131559230;
            
            public const int addEditProjectSiteUser_defaultRolePicker = 2131559231;
            
            public const int addEditProjectSiteUser_email = 2131559229;
            
            public const int addEditProjectSiteUser_firstName = 2131559227;
            
            public const int addEditProjectSiteUser_importContact = 2131559225;
            
            public const int addEditProjectSiteUser_invitation = 2131559235;
            
            public const int addEditProjectSiteUser_invitationHeader = 2131559234;
            
            public const int addEditProjectSiteUser_lastName = 2131559228;
            
            public const int addEditProjectSiteUser_project = 2131559232;
            
            public const int addEditProjectSiteUser_searchRentarelUsers = 2131559226;
            
            public const int addEditProjectSiteUser_sites = 2131559233;
            
            public const int addEditSite_mapContainer = 2131559510;
            
            public const int addEditSite_retail = 2131559507;
            
            public const int addEditSite_searchBar = 2131559509;
            
            public const int addEditSite_siteDescription = 2131559505;
            
            public const int addEditSite_siteTitle = 2131559504;
            
            public const int addEditSite_typeToggles = 2131559506;
            
            public const int addEditSite_wholesale = 2131559508;
            
            public const int adjust_height = 2131558420;
            
            public const int adjust_width = 2131558421;
            
            public const int alertTitle = 2131558511;
            
            public const int all = 2131558482;
            
            public const int always = 2131558462;
            
            public const int auto = 2131558425;
            
            public const int automatic = 2131558439;
            
            public const int beginning = 2131558459;
            
            public const int bottom = 2131558433;
            
            public const int box_count = 2131558431;
            
            public const int button = 2131558432;
            
            public const int buttonPanel = 2131558498;
            
            public const int cancel_action = 2131559117;
            
            public const int cancel_button = 2131558556;
            
            public const int cellContent = 2131558769;
            
            public const int center = 2131558436;
            
            public const int center_horizontal = 2131558472;
            
            public const int center_vertical = 2131558473;
            
            public const int checkbox = 2131558514;
            
            public const int chronometer = 2131559125;
            
            public const int clip_horizontal = 2131558478;
            
            public const int clip_vertical = 2131558479;
            
            public const int collapseActionView = 2131558463;
            
            public const int com_facebook_body_frame = 2131558560;
            
            public const int com_facebook_button_xout = 2131558562;
            
            public const int com_facebook_device_auth_instructions = 2131558555;
            
            public const int com_facebook_fragment_container = 2131558552;
            
            public const int com_facebook_login_activity_progress_bar = 2131558557;
            
            public const int com_facebook_smart_instructions_0 = 2131558558;
            
            public const int com_facebook_smart_instructions_or = 2131558559;
            
            public const int com_facebook_tooltip_bubble_view_bottom_pointer = 2131558564;
            
            public const int com_facebook_tooltip_bubble_view_text_body = 2131558563;
            
            public const int com_facebook_tooltip_bubble_view_top_pointer = 2131558561;
            
            public const int confirmation_code = 2131558553;
            
            public const int contactList_HeaderCell_Title = 2131558628;
            
            public const int contact_SelectableContactListCell_ContactCompany = 2131558625;
            
            public const int contact_SelectableContactListCell_ContactName = 2131558624;
            
            public const int contact_SelectableContactListCell_IsSelected = 2131558627;
            
            public const int contact_SelectableContactListCell_IsValid = 2131558626;
            
            public const int contacts_list = 2131558620;
            
            public const int contacts_loading = 2131558621;
            
            public const int contacts_searchbox = 2131558618;
            
            public const int contacts_searchbox_clear = 2131558619;
            
            public const int contacts_searchbox_frame = 2131558617;
            
            public const int contentFrame = 2131559457;
            
            public const int contentPanel = 2131558501;
            
            public const int content_frame = 2131559059;
            
            public const int custom = 2131558508;
            
            public const int customPanel = 2131558507;
            
            public const int dark = 2131558426;
            
            public const int decor_content_parent = 2131558521;
            
            public const int default_activity_button = 2131558494;
            
            public const int design_bottom_sheet = 2131558670;
            
            public const int design_menu_item_action_area = 2131558677;
            
            public const int design_menu_item_action_area_stub = 2131558676;
            
            public const int design_menu_item_text = 2131558675;
            
            public const int design_navigation_view = 2131558674;
            
            public const int dialog = 2131558486;
            
            public const int disableHome = 2131558446;
            
            public const int display_always = 2131558440;
            
            public const int drawer_area = 2131559108;
            
            public const int drawer_image = 2131559109;
            
            public const int drawer_layout = 2131559111;
            
            public const int drawer_title = 2131559110;
            
            public const int dropdown = 2131558487;
            
            public const int edit_query = 2131558525;
            
            public const int emailContainer_Container = 2131558711;
            
            public const int emailContainer_Loading = 2131558712;
            
            public const int end = 2131558460;
            
            public const int end_padder = 2131559135;
            
            public const int enterAlways = 2131558467;
            
            public const int enterAlwaysCollapsed = 2131558468;
            
            public const int estimateContactContainerTab_Container = 2131558701;
            
            public const int estimateContactContainer_Container = 2131558700;
            
            public const int estimateMenu_NotesTitle = 2131558958;
            
            public const int estimateMenu_buttonAudatexExport = 2131558975;
            
            public const int estimateMenu_buttonCccExport = 2131558974;
            
            public const int estimateMenu_contacts = 2131558940;
            
            public const int estimateMenu_contactsTitle = 2131558944;
            
            public const int estimateMenu_createNewInvoice = 2131558972;
            
            public const int estimateMenu_currentTotal = 2131558965;
            
            public const int estimateMenu_emailImage = 2131558955;
            
            public const int estimateMenu_emailTitle = 2131558959;
            
            public const int estimateMenu_exportButtons = 2131558973;
            
            public const int estimateMenu_insuranceImage = 2131558939;
            
            public const int estimateMenu_insuranceTitle = 2131558943;
            
            public const int estimateMenu_laborHours = 2131558969;
            
            public const int estimateMenu_laborHoursTitle = 2131558966;
            
            public const int estimateMenu_notesImage = 2131558954;
            
            public const int estimateMenu_operationsTitle = 2131558951;
            
            public const int estimateMenu_partsPrice = 2131558970;
            
            public const int estimateMenu_partsPriceTitle = 2131558967;
            
            public const int estimateMenu_rentarel = 2131558947;
            
            public const int estimateMenu_rentarelTotalPrice = 2131558971;
            
            public const int estimateMenu_rentarelTotalPriceTitle = 2131558968;
            
            public const int estimateMenu_photos = 2131558946;
            
            public const int estimateMenu_photosTitle = 2131558950;
            
            public const int estimateMenu_previewReport = 2131558956;
            
            public const int estimateMenu_projectAndSiteTitle = 2131558937;
            
            public const int estimateMenu_ratesAndTaxesTitle = 2131558952;
            
            public const int estimateMenu_ratesTaxes = 2131558948;
            
            public const int estimateMenu_roImage = 2131558963;
            
            public const int estimateMenu_supplementTitle = 2131558964;
            
            public const int estimateMenu_vehicle = 2131558938;
            
            public const int estimateMenu_vehicleTitle = 2131558942;
            
            public const int estimateMenu_viewPrintTitle = 2131558960;
            
            public const int estimate_ContactName = 2131558704;
            
            public const int estimate_ContactPhoneNumber = 2131558706;
            
            public const int estimate_ContactType = 2131558707;
            
            public const int estimate_Contact_Company = 2131558705;
            
            public const int estimate_PrimaryOrNot = 2131558702;
            
            public const int estimate_QuantityContainer = 2131558858;
            
            public const int estimate_RItitle = 2131558869;
            
            public const int estimate_ReplTitle = 2131558857;
            
            public const int estimate_SelectableContactListCell_ContactCompany = 2131558875;
            
            public const int estimate_SelectableContactListCell_ContactName = 2131558874;
            
            public const int estimate_SelectableContactListCell_ContactType = 2131558878;
            
            public const int estimate_SelectableContactListCell_Container = 2131558873;
            
            public const int estimate_SelectableContactListCell_InvalidEmail = 2131558877;
            
            public const int estimate_SelectableContactListCell_IsSelected = 2131558876;
            
            public const int estimate_cell_lock = 2131558910;
            
            public const int estimate_cell_price = 2131558907;
            
            public const int estimate_cell_projectSite = 2131558912;
            
            public const int estimate_cell_ro = 2131558909;
            
            public const int estimate_cell_status = 2131558911;
            
            public const int estimate_contact_name = 2131558908;
            
            public const int estimate_groupPriceTotal = 2131558930;
            
            public const int estimate_groupTitle = 2131558929;
            
            public const int estimate_laborHours = 2131558863;
            
            public const int estimate_laborHoursTitle = 2131558862;
            
            public const int estimate_model = 2131558906;
            
            public const int estimate_notes_internalNote = 2131558760;
            
            public const int estimate_notes_internalNoteLabel = 2131558761;
            
            public const int estimate_notes_loading = 2131558757;
            
            public const int estimate_notes_newNote = 2131558759;
            
            public const int estimate_notes_newNoteLabel = 2131558758;
            
            public const int estimate_notes_notesList = 2131558763;
            
            public const int estimate_notes_notesListEmpty = 2131558764;
            
            public const int estimate_notes_previousNotesLabel = 2131558762;
            
            public const int estimate_photoGridItem_Image = 2131558832;
            
            public const int estimate_photoGridItem_Label = 2131558833;
            
            public const int estimate_photoTitle = 2131558831;
            
            public const int estimate_quantity = 2131558865;
            
            public const int estimate_quantityTitle = 2131558864;
            
            public const int estimate_totalPrice = 2131558859;
            
            public const int estimate_unitPrice = 2131558861;
            
            public const int estimate_unitPriceTitle = 2131558860;
            
            public const int estimate_vehiclepanel_menu_conventional = 2131559683;
            
            public const int estimate_vehiclepanel_menu_nodamage = 2131559682;
            
            public const int exitUntilCollapsed = 2131558469;
            
            public const int expand_activities_button = 2131558492;
            
            public const int expanded_menu = 2131558513;
            
            public const int fill = 2131558480;
            
            public const int fill_horizontal = 2131558481;
            
            public const int fill_vertical = 2131558474;
            
            public const int @fixed = 2131558484;
            
            public const int grid_image = 2131558897;
            
            public const int grid_text = 2131558898;
            
            public const int home = 2131558405;
            
            public const int homeAsUp = 2131558447;
            
            public const int hybrid = 2131558415;
            
            public const int icon = 2131558496;
            
            public const int icon_group = 2131559130;
            
            public const int icon_only = 2131558422;
            
            public const int ifRoom = 2131558464;
            
            public const int image = 2131558493;
            
            public const int info = 2131559126;
            
            public const int inline = 2131558434;
            
            public const int invoice_notes_loading = 2131558991;
            
            public const int invoice_notes_newNote = 2131558993;
            
            public const int invoice_notes_newNoteLabel = 2131558992;
            
            public const int invoice_notes_notesList = 2131558995;
            
            public const int invoice_notes_notesListEmpty = 2131558996;
            
            public const int invoice_notes_previousNotesLabel = 2131558994;
            
            public const int is_laboronly = 2131558776;
            
            public const int is_laboronlylabel = 2131558777;
            
            public const int item_touch_helper_previous_elevation = 2131558400;
            
            public const int large = 2131558442;
            
            public const int largeLabel = 2131558668;
            
            public const int left = 2131558437;
            
            public const int left_drawer = 2131559112;
            
            public const int light = 2131558427;
            
            public const int line1 = 2131559131;
            
            public const int line3 = 2131559133;
            
            public const int linearLayout1 = 2131559417;
            
            public const int linearLayout2 = 2131558703;
            
            public const int linearLayout3 = 2131558850;
            
            public const int linearLayout4 = 2131558852;
            
            public const int linearLayout5 = 2131559407;
            
            public const int linearLayout6 = 2131559420;
            
            public const int listMode = 2131558444;
            
            public const int list_item = 2131558495;
            
            public const int listarea = 2131559172;
            
            public const int llBottom = 2131558961;
            
            public const int llEmailNotesTitle = 2131558957;
            
            public const int llNotesEmail = 2131558953;
            
            public const int llNotesEmailTitle = 2131558962;
            
            public const int llPhotosRentarelRates = 2131558945;
            
            public const int llPhotosRentarelRatesTitle = 2131558949;
            
            public const int llVehicleContacts = 2131558936;
            
            public const int llVehicleContactsTitle = 2131558941;
            
            public const int loading = 2131558680;
            
            public const int loadingBar = 2131558810;
            
            public const int loadingImage = 2131559047;

            public const int loadingProgressBar = 2131559045;
            
            public const int loadingProgressWheel = 2131559048;
            
            public const int login_logo_container = 2131559049;
            
            public const int main_background_layout = 2131558601;
            
            public const int masked = 2131559655;
            
            public const int media_actions = 2131559119;
            
            public const int messenger_send_button = 2131559081;
            
            public const int middle = 2131558461;
            
            public const int mini = 2131558483;
            
            public const int mr_art = 2131559094;
            
            public const int mr_chooser_list = 2131559083;
            
            public const int mr_chooser_route_desc = 2131559086;
            
            public const int mr_chooser_route_icon = 2131559084;
            
            public const int mr_chooser_route_name = 2131559085;
            
            public const int mr_chooser_title = 2131559082;
            
            public const int mr_close = 2131559091;
            
            public const int mr_control_divider = 2131559097;
            
            public const int mr_control_playback_ctrl = 2131559103;
            
            public const int mr_control_subtitle = 2131559106;
            
            public const int mr_control_title = 2131559105;
            
            public const int mr_control_title_container = 2131559104;
            
            public const int mr_custom_control = 2131559092;
            
            public const int mr_default_control = 2131559093;
            
            public const int mr_dialog_area = 2131559088;
            
            public const int mr_expandable_area = 2131559087;
            
            public const int mr_group_expand_collapse = 2131559107;
            
            public const int mr_media_main_control = 2131559095;
            
            public const int mr_name = 2131559090;
            
            public const int mr_playback_control = 2131559096;
            
            public const int mr_title_bar = 2131559089;
            
            public const int mr_volume_control = 2131559098;
            
            public const int mr_volume_group_list = 2131559099;
            
            public const int mr_volume_item_icon = 2131559101;
            
            public const int mr_volume_slider = 2131559102;
            
            public const int multiply = 2131558453;
            
            public const int navigation_header_container = 2131558673;
            
            public const int never = 2131558465;
            
            public const int never_display = 2131558441;
            
            public const int no_item_message = 2131558710;
            
            public const int none = 2131558416;
            
            public const int normal = 2131558417;
            
            public const int notLaborOnlyArea = 2131558780;
            
            public const int note_header = 2131558755;
            
            public const int note_value = 2131558756;
            
            public const int notification_background = 2131559128;
            
            public const int notification_main_column = 2131559122;
            
            public const int notification_main_column_container = 2131559121;
            
            public const int open_graph = 2131558428;
            
            public const int page = 2131558429;
            
            public const int parallax = 2131558476;
            
            public const int parentPanel = 2131558500;
            
            public const int rentarelMenu_count = 2131558772;
            
            public const int rentarelMenu_price = 2131558771;
            
            public const int rentarelMenu_title = 2131558770;
            
            public const int rentarel_addons_ckitem = 2131558698;
            
            public const int rentarel_addons_percent = 2131558699;
            
            public const int rentarel_fullVehiclePrice = 2131559167;
            
            public const int rentarel_header = 2131559166;
            
            public const int rentarel_menuList = 2131558768;
            
            public const int rentarel_pageTitle = 2131558809;
            
            public const int rentarel_save = 2131559168;
            
            public const int rentarel_vehicleType = 2131558808;
            
            public const int photoContainer_Container = 2131559174;
            
            public const int photogrid_emptyMessage = 2131559173;
            
            public const int pin = 2131558477;
            
            public const int place_autocomplete_clear_button = 2131559177;
            
            public const int place_autocomplete_powered_by_google = 2131559179;
            
            public const int place_autocomplete_prediction_primary_text = 2131559181;
            
            public const int place_autocomplete_prediction_secondary_text = 2131559182;
            
            public const int place_autocomplete_progress = 2131559180;
            
            public const int place_autocomplete_search_button = 2131559175;
            
            public const int place_autocomplete_search_input = 2131559176;
            
            public const int place_autocomplete_separator = 2131559178;
            
            public const int progress_bar = 2131558554;
            
            public const int progress_circular = 2131558406;
            
            public const int progress_horizontal = 2131558407;
            
            public const int projectSiteUserCell_Sites = 2131559247;
            
            public const int projectSiteUserCell_name = 2131559246;
            
            public const int projectSiteUserCell_role = 2131559249;
            
            public const int projectSiteUsers_listBackground = 2131559253;
            
            public const int projectSiteUsers_loading = 2131559223;
            
            public const int projectSiteUsers_projectSiteUserList = 2131559254;
            
            public const int projectSiteUsers_searchbox = 2131559251;
            
            public const int projectSiteUsers_searchbox_clear = 2131559252;
            
            public const int projectSiteUsers_searchbox_frame = 2131559250;
            
            public const int projects_list = 2131559217;
            
            public const int projects_loading = 2131559216;

            public const int radio = 2131558516;
            
            public const int relativeLayout1 = 2131558818;
            
            public const int relativeLayout2 = 2131558812;
            
            public const int right = 2131558438;
            
            public const int right_icon = 2131559127;
            
            public const int right_side = 2131559123;
            
            public const int satellite = 2131558418;
            
            public const int screen = 2131558454;
            
            public const int scroll = 2131558470;
            
            public const int scrollIndicatorDown = 2131558506;
            
            public const int scrollIndicatorUp = 2131558502;
            
            public const int scrollView = 2131558503;
            
            public const int scrollView1 = 2131558849;
            
            public const int scrollable = 2131558485;
            
            public const int search_badge = 2131558527;
            
            public const int search_bar = 2131558526;
            
            public const int search_button = 2131558528;
            
            public const int search_close_btn = 2131558533;
            
            public const int search_edit_frame = 2131558529;
            
            public const int search_go_btn = 2131558535;
            
            public const int search_mag_icon = 2131558530;
            
            public const int search_plate = 2131558531;
            
            public const int search_src_text = 2131558532;
            
            public const int search_voice_btn = 2131558536;
            
            public const int searchpdrusers_emptyListMessage = 2131559222;
            
            public const int searchpdrusers_loading = 2131559219;
            
            public const int searchpdrusers_searchBox = 2131559220;
            
            public const int searchpdrusers_userList = 2131559221;
            
            public const int selectContactList_list = 2131559255;
            
            public const int selectSitesList_list = 2131559256;
            
            public const int select_dialog_listview = 2131558537;
            
            public const int selectableContacts_CustomContact = 2131559460;
            
            public const int selectableContacts_CustomContactAdd = 2131559461;
            
            public const int selectableContacts_CustomContactContainer = 2131559459;
            
            public const int selectableSiteCell_address = 2131559511;
            
            public const int selectableSiteCell_checkBox = 2131559237;
            
            public const int selectableSiteCell_commission = 2131559238;
            
            public const int selectableSiteCell_commissionCar = 2131559239;
            
            public const int selectableSiteCell_commissionSuv = 2131559240;
            
            public const int selectableSiteCell_commissionTruck = 2131559242;
            
            public const int selectableSiteCell_commissionVan = 2131559241;
            
            public const int selectableSiteCell_isSiteManagerCheckbox = 2131559244;
            
            public const int selectableSiteCell_isSiteManagerLabel = 2131559243;
            
            public const int selectableSiteCell_name = 2131559236;
            
            public const int shortcut = 2131558515;
            
            public const int showCustom = 2131558448;
            
            public const int showHome = 2131558449;
            
            public const int showTitle = 2131558450;
            
            public const int sites_list = 2131559518;
            
            public const int sites_loading = 2131559516;

            public const int small = 2131558443;

            public const int smallLabel = 2131558667;
            
            public const int snackbar_action = 2131558672;
            
            public const int snackbar_text = 2131558671;
            
            public const int snap = 2131558471;
            
            public const int spacer = 2131558499;
            
            public const int split_action_bar = 2131558408;
            
            public const int src_atop = 2131558455;
            
            public const int src_in = 2131558456;
            
            public const int src_over = 2131558457;
            
            public const int standard = 2131558423;
            
            public const int start = 2131558475;
            
            public const int status_bar_latest_event_content = 2131559118;
            
            public const int submenuarrow = 2131558517;
            
            public const int submit_area = 2131558534;
            
            public const int tabMode = 2131558445;
            
            public const int tech_account_list_menu_next = 2131559695;
            
            public const int terrain = 2131558419;
            
            public const int text = 2131559134;
            
            public const int text2 = 2131559132;
            
            public const int textSpacerNoButtons = 2131558505;
            
            public const int textSpacerNoTitle = 2131558504;
            
            public const int textView1 = 2131558679;
            
            public const int textView3 = 2131559418;
            
            public const int textView4 = 2131559421;
            
            public const int textView5 = 2131559409;
            
            public const int textViewStatus = 2131559046;
            
            public const int text_input_password_toggle = 2131558678;
            
            public const int textinput_counter = 2131558412;
            
            public const int textinput_error = 2131558413;
            
            public const int time = 2131559124;
            
            public const int title = 2131558497;
            
            public const int titleDividerNoCustom = 2131558512;
            
            public const int title_template = 2131558510;
            
            public const int top = 2131558435;
            
            public const int topPanel = 2131558509;
            
            public const int touch_outside = 2131558669;
            
            public const int transition_current_scene = 2131558410;
            
            public const int transition_scene_layoutid_cache = 2131558411;
            
            public const int unknown = 2131558430;
            
            public const int up = 2131558409;
            
            public const int useLogo = 2131558451;
            
            public const int view1 = 2131558820;
            
            public const int view2 = 2131558822;
            
            public const int view3 = 2131558824;
            
            public const int view4 = 2131558826;
            
            public const int view5 = 2131558828;
            
            public const int viewProjectSiteUsers_cellPhone = 2131559259;
            
            public const int viewProjectSiteUsers_defaultRole = 2131559260;
            
            public const int viewProjectSiteUsers_email = 2131559258;
            
            public const int viewProjectSiteUsers_name = 2131559257;
            
            public const int viewProjectSiteUsers_project = 2131559261;
            
            public const int viewProjectSiteUsers_site = 2131559262;
            
            public const int viewProjectSiteUsers_siteInfo = 2131559263;
            
            public const int view_offset_helper = 2131558414;
            
            public const int visible = 2131559654;
            
            public const int volume_item_container = 2131559100;
            
            public const int wide = 2131558424;
            
            public const int withText = 2131558466;
            
            public const int wrap_content = 2131558458;
        }
    }
}
#pragma warning restore 1591
