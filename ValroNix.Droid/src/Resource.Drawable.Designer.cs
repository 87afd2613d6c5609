#pragma warning disable 1591

namespace ValroNix.Droid
{
	/// <summary>
	/// Helper methods for referencing Android resources in code.
	/// Use the Resource class during Activity setup, such as SetContentView(Resource.layout.Main).
	/// You will receive a compile time error if no corresponding 
	/// resource exists in your application.
	/// </summary>
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int abc_ab_share_pack_mtrl_alpha = 2130837510;

			public const int abc_action_bar_item_background_material = 2130837511;

			public const int abc_btn_borderless_material = 2130837512;

			public const int abc_btn_check_material = 2130837513;

			public const int abc_btn_check_to_on_mtrl_000 = 2130837514;

			public const int abc_btn_check_to_on_mtrl_015 = 2130837515;

			public const int abc_btn_colored_material = 2130837516;

			public const int abc_btn_default_mtrl_shape = 2130837517;

			public const int abc_btn_radio_material = 2130837518;

			public const int abc_btn_radio_to_on_mtrl_000 = 2130837519;

			public const int abc_btn_radio_to_on_mtrl_015 = 2130837520;

			public const int abc_btn_switch_to_on_mtrl_00001 = 2130837521;

			public const int abc_btn_switch_to_on_mtrl_00012 = 2130837522;

			public const int abc_cab_background_internal_bg = 2130837523;

			public const int abc_cab_background_top_material = 2130837524;

			public const int abc_cab_background_top_mtrl_alpha = 2130837525;

			public const int abc_control_background_material = 2130837526;

			public const int abc_dialog_material_background = 2130837527;

			public const int abc_edit_text_material = 2130837528;

			public const int abc_ic_ab_back_material = 2130837529;

			public const int abc_ic_arrow_drop_right_black_24dp = 2130837530;

			public const int abc_ic_clear_material = 2130837531;

			public const int abc_ic_commit_search_api_mtrl_alpha = 2130837532;

			public const int abc_ic_go_search_api_material = 2130837533;

			public const int abc_ic_menu_copy_mtrl_am_alpha = 2130837534;

			public const int abc_ic_menu_cut_mtrl_alpha = 2130837535;

			public const int abc_ic_menu_overflow_material = 2130837536;

			public const int abc_ic_menu_paste_mtrl_am_alpha = 2130837537;

			public const int abc_ic_menu_selectall_mtrl_alpha = 2130837538;

			public const int abc_ic_menu_share_mtrl_alpha = 2130837539;

			public const int abc_ic_search_api_material = 2130837540;

			public const int abc_ic_star_black_16dp = 2130837541;

			public const int abc_ic_star_black_36dp = 2130837542;

			public const int abc_ic_star_black_48dp = 2130837543;

			public const int abc_ic_star_half_black_16dp = 2130837544;

			public const int abc_ic_star_half_black_36dp = 2130837545;

			public const int abc_ic_star_half_black_48dp = 2130837546;

			public const int abc_ic_voice_search_api_material = 2130837547;

			public const int abc_item_background_holo_dark = 2130837548;

			public const int abc_item_background_holo_light = 2130837549;

			public const int abc_list_divider_mtrl_alpha = 2130837550;

			public const int abc_list_focused_holo = 2130837551;

			public const int abc_list_longpressed_holo = 2130837552;

			public const int abc_list_pressed_holo_dark = 2130837553;

			public const int abc_list_pressed_holo_light = 2130837554;

			public const int abc_list_selector_background_transition_holo_dark = 2130837555;

			public const int abc_list_selector_background_transition_holo_light = 2130837556;

			public const int abc_list_selector_disabled_holo_dark = 2130837557;

			public const int abc_list_selector_disabled_holo_light = 2130837558;

			public const int abc_list_selector_holo_dark = 2130837559;

			public const int abc_list_selector_holo_light = 2130837560;

			public const int abc_menu_hardkey_panel_mtrl_mult = 2130837561;

			public const int abc_popup_background_mtrl_mult = 2130837562;

			public const int abc_ratingbar_indicator_material = 2130837563;

			public const int abc_ratingbar_material = 2130837564;

			public const int abc_ratingbar_small_material = 2130837565;

			public const int abc_scrubber_control_off_mtrl_alpha = 2130837566;

			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2130837567;

			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2130837568;

			public const int abc_scrubber_primary_mtrl_alpha = 2130837569;

			public const int abc_scrubber_track_mtrl_alpha = 2130837570;

			public const int abc_seekbar_thumb_material = 2130837571;

			public const int abc_seekbar_tick_mark_material = 2130837572;

			public const int abc_seekbar_track_material = 2130837573;

			public const int abc_spinner_mtrl_am_alpha = 2130837574;

			public const int abc_spinner_textfield_background_material = 2130837575;

			public const int abc_switch_thumb_material = 2130837576;

			public const int abc_switch_track_mtrl_alpha = 2130837577;

			public const int abc_tab_indicator_material = 2130837578;

			public const int abc_tab_indicator_mtrl_alpha = 2130837579;

			public const int abc_text_cursor_material = 2130837580;

			public const int abc_text_select_handle_left_mtrl_dark = 2130837581;

			public const int abc_text_select_handle_left_mtrl_light = 2130837582;

			public const int abc_text_select_handle_middle_mtrl_dark = 2130837583;

			public const int abc_text_select_handle_middle_mtrl_light = 2130837584;

			public const int abc_text_select_handle_right_mtrl_dark = 2130837585;

			public const int abc_text_select_handle_right_mtrl_light = 2130837586;

			public const int abc_textfield_activated_mtrl_alpha = 2130837587;

			public const int abc_textfield_default_mtrl_alpha = 2130837588;

			public const int abc_textfield_search_activated_mtrl_alpha = 2130837589;

			public const int abc_textfield_search_default_mtrl_alpha = 2130837590;

			public const int abc_textfield_search_material = 2130837591;

			public const int abc_vector_test = 2130837592;

			public const int actionlayout_count_background = 2130837593;

			public const int avd_hide_password = 2130837594;

			public const int avd_show_password = 2130837595;

			public const int ab_background_textured_valronix = 2130837504;
			public const int ab_bottom_solid_valronix = 2130837505;
			public const int ab_solid_valronix = 2130837506;
			public const int ab_stacked_solid_valronix = 2130837507;
			public const int ab_texture_tile_valronix = 2130837508;
			public const int ab_transparent_valronix = 2130837509;
			public const int btn_cab_done_default_valronix = 2130837596;
			public const int btn_cab_done_focused_valronix = 2130837597;
			public const int btn_cab_done_valronix = 2130837598;
			public const int btn_cab_done_pressed_valronix = 2130837599;
			public const int bubble_mask = 2130837600;
			public const int cab_background_bottom_valronix = 2130837601;
			public const int cab_background_top_valronix = 2130837602;
			public const int com_facebook_auth_dialog_background = 2130837603;
			public const int com_facebook_auth_dialog_cancel_background = 2130837604;

			public const int com_facebook_auth_dialog_header_background = 2130837605;

			public const int com_facebook_button_background = 2130837606;

			public const int com_facebook_button_icon = 2130837607;

			public const int com_facebook_button_icon_blue = 2130837608;

			public const int com_facebook_button_icon_white = 2130837609;

			public const int com_facebook_button_like_background = 2130837610;

			public const int com_facebook_button_like_icon_selected = 2130837611;

			public const int com_facebook_button_login_background = 2130837612;

			public const int com_facebook_button_login_logo = 2130837613;

			public const int com_facebook_button_login_silver_background = 2130837614;

			public const int com_facebook_button_send_background = 2130837615;

			public const int com_facebook_button_send_icon_blue = 2130837616;

			public const int com_facebook_button_send_icon_white = 2130837617;

			public const int com_facebook_close = 2130837618;

			public const int com_facebook_favicon_blue = 2130837619;

			public const int com_facebook_profile_picture_blank_portrait = 2130837620;

			public const int com_facebook_profile_picture_blank_square = 2130837621;

			public const int com_facebook_send_button_icon = 2130837622;

			public const int com_facebook_tooltip_black_background = 2130837623;

			public const int com_facebook_tooltip_black_bottomnub = 2130837624;

			public const int com_facebook_tooltip_black_topnub = 2130837625;

			public const int com_facebook_tooltip_black_xout = 2130837626;

			public const int com_facebook_tooltip_blue_background = 2130837627;

			public const int com_facebook_tooltip_blue_bottomnub = 2130837628;

			public const int com_facebook_tooltip_blue_topnub = 2130837629;

			public const int com_facebook_tooltip_blue_xout = 2130837630;

			public const int common_full_open_on_phone = 2130837631;

			public const int common_google_signin_btn_icon_dark = 2130837632;

			public const int common_google_signin_btn_icon_dark_disabled = 2130837633;

			public const int common_google_signin_btn_icon_dark_focused = 2130837634;

			public const int common_google_signin_btn_icon_dark_normal = 2130837635;

			public const int common_google_signin_btn_icon_dark_pressed = 2130837636;

			public const int common_google_signin_btn_icon_light = 2130837637;

			public const int common_google_signin_btn_icon_light_disabled = 2130837638;

			public const int common_google_signin_btn_icon_light_focused = 2130837639;

			public const int common_google_signin_btn_icon_light_normal = 2130837640;

			public const int common_google_signin_btn_icon_light_pressed = 2130837641;

			public const int common_google_signin_btn_text_dark = 2130837642;

			public const int common_google_signin_btn_text_dark_disabled = 2130837643;

			public const int common_google_signin_btn_text_dark_focused = 2130837644;

			public const int common_google_signin_btn_text_dark_normal = 2130837645;

			public const int common_google_signin_btn_text_dark_pressed = 2130837646;

			public const int common_google_signin_btn_text_light = 2130837647;

			public const int common_google_signin_btn_text_light_disabled = 2130837648;

			public const int common_google_signin_btn_text_light_focused = 2130837649;

			public const int common_google_signin_btn_text_light_normal = 2130837650;

			public const int common_google_signin_btn_text_light_pressed = 2130837651;

			public const int common_ic_googleplayservices = 2130837652;

			public const int common_plus_signin_btn_icon_dark = 2130837653;

			public const int common_plus_signin_btn_icon_dark_disabled = 2130837654;

			public const int common_plus_signin_btn_icon_dark_focused = 2130837655;

			public const int common_plus_signin_btn_icon_dark_normal = 2130837656;

			public const int common_plus_signin_btn_icon_dark_pressed = 2130837657;

			public const int common_plus_signin_btn_icon_light = 2130837658;

			public const int common_plus_signin_btn_icon_light_disabled = 2130837659;

			public const int common_plus_signin_btn_icon_light_focused = 2130837660;

			public const int common_plus_signin_btn_icon_light_normal = 2130837661;

			public const int common_plus_signin_btn_icon_light_pressed = 2130837662;

			public const int common_plus_signin_btn_text_dark = 2130837663;

			public const int common_plus_signin_btn_text_dark_disabled = 2130837664;

			public const int common_plus_signin_btn_text_dark_focused = 2130837665;

			public const int common_plus_signin_btn_text_dark_normal = 2130837666;

			public const int common_plus_signin_btn_text_dark_pressed = 2130837667;

			public const int common_plus_signin_btn_text_light = 2130837668;

			public const int common_plus_signin_btn_text_light_disabled = 2130837669;

			public const int common_plus_signin_btn_text_light_focused = 2130837670;

			public const int common_plus_signin_btn_text_light_normal = 2130837671;

			public const int common_plus_signin_btn_text_light_pressed = 2130837672;

			public const int delete = 2130837673;

			public const int design_bottom_navigation_item_background = 2130837674;

			public const int design_fab_background = 2130837675;

			public const int design_ic_visibility = 2130837676;

			public const int design_ic_visibility_off = 2130837677;

			public const int design_password_eye = 2130837678;

			public const int design_snackbar_background = 2130837679;

			public const int drawer_shadow_dark = 2130837680;

			public const int drawer_shadow_light = 2130837681;

			public const int estimate_status_background = 2130837682;

			public const int estimate_status_highlight_background = 2130837683;

			public const int ic_action_add = 2130837684;

			public const int ic_action_cancel = 2130837685;

			public const int ic_action_minus = 2130837686;

			public const int ic_action_new = 2130837687;

			public const int ic_action_rentarel_hand = 2130837688;

			public const int ic_action_rentarel_inspection_white = 2130837689;

			public const int ic_action_rentarel_lockest = 2130837690;

			public const int ic_action_rentarel_notes = 2130837691;

			public const int ic_action_rentarel_photos = 2130837692;

			public const int ic_action_rentarel_ro = 2130837693;

			public const int ic_action_rentarel_savetodisk = 2130837694;

			public const int ic_action_rentarel_unlockest = 2130837695;

			public const int ic_action_save = 2130837696;

			public const int ic_action_search = 2130837697;

			public const int ic_audiotrack_dark = 2130837698;

			public const int ic_audiotrack_light = 2130837699;

			public const int ic_dialog_close_dark = 2130837700;

			public const int ic_dialog_close_light = 2130837701;

			public const int ic_errorstatus = 2130837702;

			public const int ic_group_collapse_00 = 2130837703;

			public const int ic_group_collapse_01 = 2130837704;

			public const int ic_group_collapse_02 = 2130837705;

			public const int ic_group_collapse_03 = 2130837706;

			public const int ic_group_collapse_04 = 2130837707;

			public const int ic_group_collapse_05 = 2130837708;

			public const int ic_group_collapse_06 = 2130837709;

			public const int ic_group_collapse_07 = 2130837710;

			public const int ic_group_collapse_08 = 2130837711;

			public const int ic_group_collapse_09 = 2130837712;

			public const int ic_group_collapse_10 = 2130837713;

			public const int ic_group_collapse_11 = 2130837714;

			public const int ic_group_collapse_12 = 2130837715;

			public const int ic_group_collapse_13 = 2130837716;

			public const int ic_group_collapse_14 = 2130837717;

			public const int ic_group_collapse_15 = 2130837718;

			public const int ic_group_expand_00 = 2130837719;

			public const int ic_group_expand_01 = 2130837720;

			public const int ic_group_expand_02 = 2130837721;

			public const int ic_group_expand_03 = 2130837722;

			public const int ic_group_expand_04 = 2130837723;

			public const int ic_group_expand_05 = 2130837724;

			public const int ic_group_expand_06 = 2130837725;

			public const int ic_group_expand_07 = 2130837726;

			public const int ic_group_expand_08 = 2130837727;

			public const int ic_group_expand_09 = 2130837728;

			public const int ic_group_expand_10 = 2130837729;

			public const int ic_group_expand_11 = 2130837730;

			public const int ic_group_expand_12 = 2130837731;

			public const int ic_group_expand_13 = 2130837732;

			public const int ic_group_expand_14 = 2130837733;

			public const int ic_group_expand_15 = 2130837734;

			public const int ic_launcher_valronixlogo = 2130837735;

			public const int ic_media_pause_dark = 2130837736;

			public const int ic_media_pause_light = 2130837737;

			public const int ic_media_play_dark = 2130837738;

			public const int ic_media_play_light = 2130837739;

			public const int ic_media_stop_dark = 2130837740;

			public const int ic_media_stop_light = 2130837741;

			public const int ic_mr_button_connected_00_dark = 2130837742;

			public const int ic_mr_button_connected_00_light = 2130837743;

			public const int ic_mr_button_connected_01_dark = 2130837744;

			public const int ic_mr_button_connected_01_light = 2130837745;

			public const int ic_mr_button_connected_02_dark = 2130837746;

			public const int ic_mr_button_connected_02_light = 2130837747;

			public const int ic_mr_button_connected_03_dark = 2130837748;

			public const int ic_mr_button_connected_03_light = 2130837749;

			public const int ic_mr_button_connected_04_dark = 2130837750;

			public const int ic_mr_button_connected_04_light = 2130837751;

			public const int ic_mr_button_connected_05_dark = 2130837752;

			public const int ic_mr_button_connected_05_light = 2130837753;

			public const int ic_mr_button_connected_06_dark = 2130837754;

			public const int ic_mr_button_connected_06_light = 2130837755;

			public const int ic_mr_button_connected_07_dark = 2130837756;

			public const int ic_mr_button_connected_07_light = 2130837757;

			public const int ic_mr_button_connected_08_dark = 2130837758;

			public const int ic_mr_button_connected_08_light = 2130837759;

			public const int ic_mr_button_connected_09_dark = 2130837760;

			public const int ic_mr_button_connected_09_light = 2130837761;

			public const int ic_mr_button_connected_10_dark = 2130837762;

			public const int ic_mr_button_connected_10_light = 2130837763;

			public const int ic_mr_button_connected_11_dark = 2130837764;

			public const int ic_mr_button_connected_11_light = 2130837765;

			public const int ic_mr_button_connected_12_dark = 2130837766;

			public const int ic_mr_button_connected_12_light = 2130837767;

			public const int ic_mr_button_connected_13_dark = 2130837768;

			public const int ic_mr_button_connected_13_light = 2130837769;

			public const int ic_mr_button_connected_14_dark = 2130837770;

			public const int ic_mr_button_connected_14_light = 2130837771;

			public const int ic_mr_button_connected_15_dark = 2130837772;

			public const int ic_mr_button_connected_15_light = 2130837773;

			public const int ic_mr_button_connected_16_dark = 2130837774;

			public const int ic_mr_button_connected_16_light = 2130837775;

			public const int ic_mr_button_connected_17_dark = 2130837776;

			public const int ic_mr_button_connected_17_light = 2130837777;

			public const int ic_mr_button_connected_18_dark = 2130837778;

			public const int ic_mr_button_connected_18_light = 2130837779;

			public const int ic_mr_button_connected_19_dark = 2130837780;

			public const int ic_mr_button_connected_19_light = 2130837781;

			public const int ic_mr_button_connected_20_dark = 2130837782;

			public const int ic_mr_button_connected_20_light = 2130837783;

			public const int ic_mr_button_connected_21_dark = 2130837784;

			public const int ic_mr_button_connected_21_light = 2130837785;

			public const int ic_mr_button_connected_22_dark = 2130837786;

			public const int ic_mr_button_connected_22_light = 2130837787;

			public const int ic_mr_button_connecting_00_dark = 2130837788;

			public const int ic_mr_button_connecting_00_light = 2130837789;

			public const int ic_mr_button_connecting_01_dark = 2130837790;

			public const int ic_mr_button_connecting_01_light = 2130837791;

			public const int ic_mr_button_connecting_02_dark = 2130837792;

			public const int ic_mr_button_connecting_02_light = 2130837793;

			public const int ic_mr_button_connecting_03_dark = 2130837794;

			public const int ic_mr_button_connecting_03_light = 2130837795;

			public const int ic_mr_button_connecting_04_dark = 2130837796;

			public const int ic_mr_button_connecting_04_light = 2130837797;

			public const int ic_mr_button_connecting_05_dark = 2130837798;

			public const int ic_mr_button_connecting_05_light = 2130837799;

			public const int ic_mr_button_connecting_06_dark = 2130837800;

			public const int ic_mr_button_connecting_06_light = 2130837801;

			public const int ic_mr_button_connecting_07_dark = 2130837802;

			public const int ic_mr_button_connecting_07_light = 2130837803;

			public const int ic_mr_button_connecting_08_dark = 2130837804;

			public const int ic_mr_button_connecting_08_light = 2130837805;

			public const int ic_mr_button_connecting_09_dark = 2130837806;

			public const int ic_mr_button_connecting_09_light = 2130837807;

			public const int ic_mr_button_connecting_10_dark = 2130837808;

			public const int ic_mr_button_connecting_10_light = 2130837809;

			public const int ic_mr_button_connecting_11_dark = 2130837810;

			public const int ic_mr_button_connecting_11_light = 2130837811;

			public const int ic_mr_button_connecting_12_dark = 2130837812;

			public const int ic_mr_button_connecting_12_light = 2130837813;

			public const int ic_mr_button_connecting_13_dark = 2130837814;

			public const int ic_mr_button_connecting_13_light = 2130837815;

			public const int ic_mr_button_connecting_14_dark = 2130837816;

			public const int ic_mr_button_connecting_14_light = 2130837817;

			public const int ic_mr_button_connecting_15_dark = 2130837818;

			public const int ic_mr_button_connecting_15_light = 2130837819;

			public const int ic_mr_button_connecting_16_dark = 2130837820;

			public const int ic_mr_button_connecting_16_light = 2130837821;

			public const int ic_mr_button_connecting_17_dark = 2130837822;

			public const int ic_mr_button_connecting_17_light = 2130837823;

			public const int ic_mr_button_connecting_18_dark = 2130837824;

			public const int ic_mr_button_connecting_18_light = 2130837825;

			public const int ic_mr_button_connecting_19_dark = 2130837826;

			public const int ic_mr_button_connecting_19_light = 2130837827;

			public const int ic_mr_button_connecting_20_dark = 2130837828;

			public const int ic_mr_button_connecting_20_light = 2130837829;

			public const int ic_mr_button_connecting_21_dark = 2130837830;

			public const int ic_mr_button_connecting_21_light = 2130837831;

			public const int ic_mr_button_connecting_22_dark = 2130837832;

			public const int ic_mr_button_connecting_22_light = 2130837833;

			public const int ic_mr_button_disabled_dark = 2130837834;

			public const int ic_mr_button_disabled_light = 2130837835;

			public const int ic_mr_button_disconnected_dark = 2130837836;

			public const int ic_mr_button_disconnected_light = 2130837837;

			public const int ic_mr_button_grey = 2130837838;

			public const int ic_navigation_drawer_dark = 2130837839;

			public const int ic_navigation_drawer_light = 2130837840;

			public const int ic_plusone_medium_off_client = 2130837841;

			public const int ic_plusone_small_off_client = 2130837842;

			public const int ic_plusone_standard_off_client = 2130837843;

			public const int ic_plusone_tall_off_client = 2130837844;

			public const int ic_stat_rentarel_navlogo = 2130837845;

			public const int ic_successstatus = 2130837846;

			public const int ic_vol_type_speaker_dark = 2130837847;

			public const int ic_vol_type_speaker_group_dark = 2130837848;

			public const int ic_vol_type_speaker_group_light = 2130837849;

			public const int ic_vol_type_speaker_light = 2130837850;

			public const int ic_vol_type_tv_dark = 2130837851;

			public const int ic_vol_type_tv_light = 2130837852;

			public const int icon_rentarel_inspection_blue = 2130837853;

			public const int icon_rentarel_ro_blue = 2130837854;

			public const int icons_rentarel_inspection_green = 2130837855;

			public const int icons_rentarel_inspection_red = 2130837856;

			public const int icons_rentarel_ro_blackwhite = 2130837857;

			public const int icons_rentarel_ro_green = 2130837858;

			public const int icons_rentarel_ro_white = 2130837859;

			public const int invoice_background = 2130837860;

			public const int invoice_background_paid = 2130837861;

			public const int list_focused_valronix = 2130837862;

			public const int list_pressed_valronix = 2130837863;

			public const int menu_dropdown_panel_valronix = 2130837864;

			public const int messenger_bubble_large_blue = 2130837865;

			public const int messenger_bubble_large_white = 2130837866;

			public const int messenger_bubble_small_blue = 2130837867;

			public const int messenger_bubble_small_white = 2130837868;

			public const int messenger_button_blue_bg_round = 2130837869;

			public const int messenger_button_blue_bg_selector = 2130837870;

			public const int messenger_button_send_round_shadow = 2130837871;

			public const int messenger_button_white_bg_round = 2130837872;

			public const int messenger_button_white_bg_selector = 2130837873;

			public const int mr_button_connected_dark = 2130837874;

			public const int mr_button_connected_light = 2130837875;

			public const int mr_button_connecting_dark = 2130837876;

			public const int mr_button_connecting_light = 2130837877;

			public const int mr_button_dark = 2130837878;

			public const int mr_button_light = 2130837879;

			public const int mr_dialog_close_dark = 2130837880;

			public const int mr_dialog_close_light = 2130837881;

			public const int mr_dialog_material_background_dark = 2130837882;

			public const int mr_dialog_material_background_light = 2130837883;

			public const int mr_group_collapse = 2130837884;

			public const int mr_group_expand = 2130837885;

			public const int mr_media_pause_dark = 2130837886;

			public const int mr_media_pause_light = 2130837887;

			public const int mr_media_play_dark = 2130837888;

			public const int mr_media_play_light = 2130837889;

			public const int mr_media_stop_dark = 2130837890;

			public const int mr_media_stop_light = 2130837891;

			public const int mr_vol_type_audiotrack_dark = 2130837892;

			public const int mr_vol_type_audiotrack_light = 2130837893;

			public const int navigation_empty_icon = 2130837894;

			public const int notification_action_background = 2130837895;

			public const int notification_bg = 2130837896;

			public const int notification_bg_low = 2130837897;

			public const int notification_bg_low_normal = 2130837898;

			public const int notification_bg_low_pressed = 2130837899;

			public const int notification_bg_normal = 2130837900;

			public const int notification_bg_normal_pressed = 2130837901;

			public const int notification_icon_background = 2130837902;

			public const int notification_template_icon_bg = 2130838158;

			public const int notification_template_icon_low_bg = 2130838159;

			public const int notification_tile_bg = 2130837903;

			public const int notify_panel_notification_icon_bg = 2130837904;

			public const int RENTAREL_About = 2130837905;

			public const int RENTAREL_ACCEPT = 2130837906;

			public const int RENTAREL_Accounting = 2130837907;

			public const int RENTAREL_Accounting_White = 2130837908;

			public const int RENTAREL_Assignments = 2130837909;

			public const int rentarel_barcode = 2130837910;

			public const int RENTAREL_BoxedLogo = 2130837911;

			public const int RENTAREL_CameraRotate = 2130837912;

			public const int RENTAREL_CameraRotateDisabled = 2130837913;

			public const int RENTAREL_Contacts = 2130837914;

			public const int RENTAREL_Contacts_Gray = 2130837915;

			public const int RENTAREL_Contacts_White = 2130837916;

			public const int RENTAREL_Dent = 2130837917;

			public const int RENTAREL_Email = 2130837918;

			public const int RENTAREL_Estimate = 2130837919;

			public const int RENTAREL_Estimates = 2130837920;

			public const int RENTAREL_Estimates_Gray = 2130837921;

			public const int RENTAREL_Estimates_Orange = 2130837922;

			public const int RENTAREL_Exclamation = 2130837923;

			public const int RENTAREL_Feedback = 2130837924;

			public const int RENTAREL_Fillet = 2130837925;

			public const int RENTAREL_Filter = 2130837926;

			public const int RENTAREL_Filter_Blue = 2130837927;

			public const int RENTAREL_Filter_White = 2130837928;

			public const int RENTAREL_Hail = 2130837929;

			public const int RENTAREL_Hand = 2130837930;

			public const int RENTAREL_Icon_FILLET = 2130837931;

			public const int rentarel_import_pdf = 2130837932;

			public const int rentarel_insurance = 2130837933;

			public const int RENTAREL_Inv_Icon = 2130837934;

			public const int RENTAREL_Invoice_paid = 2130837935;

			public const int RENTAREL_Invoices = 2130837936;

			public const int RENTAREL_LockEst = 2130837937;

			public const int RENTAREL_LogoReversed = 2130837938;

			public const int RENTAREL_Logout = 2130837939;

			public const int RENTAREL_NavLogo = 2130837940;

			public const int RENTAREL_Notes = 2130837941;

			public const int RENTAREL_Operations = 2130837942;

			public const int RENTAREL_Operations_Gray = 2130837943;

			public const int RENTAREL_P_Icon = 2130837944;

			public const int RENTAREL_P_white = 2130837945;

			public const int RENTAREL_Panel = 2130837946;

			public const int RENTAREL_Pencil = 2130837947;

			public const int rentarel_photoitem_states = 2130837948;

			public const int RENTAREL_Photos = 2130837949;

			public const int rentarel_photos_white = 2130837950;

			public const int RENTAREL_Plus = 2130837951;

			public const int rentarel_print = 2130837952;

			public const int RENTAREL_Projects = 2130837953;

			public const int RENTAREL_Projects_White = 2130837954;

			public const int RENTAREL_Quotes = 2130837955;

			public const int RENTAREL_Quotes_White = 2130837956;

			public const int RENTAREL_Rates = 2130837957;

			public const int RENTAREL_Related_Damage = 2130837958;

			public const int RENTAREL_Repair_Orders_White = 2130837959;

			public const int rentarel_ro_black = 2130837960;

			public const int RENTAREL_ro_blue = 2130837961;

			public const int RENTAREL_ro_green = 2130837962;

			public const int RENTAREL_ro_red = 2130837963;

			public const int rentarel_ro_white = 2130837964;

			public const int RENTAREL_RO_Yellow = 2130837965;

			public const int RENTAREL_SaveToDisk = 2130837966;

			public const int RENTAREL_Schedule = 2130837967;

			public const int RENTAREL_Scratch = 2130837968;

			public const int rentarel_search_vin = 2130837969;

			public const int RENTAREL_Search_Vin_Orange = 2130837970;

			public const int RENTAREL_Settings = 2130837971;

			public const int RENTAREL_Settings_Gray = 2130837972;

			public const int RENTAREL_signature = 2130837973;

			public const int RENTAREL_SplashLogo = 2130837974;

			public const int RENTAREL_Standard = 2130837975;

			public const int RENTAREL_tech_assignment = 2130837976;

			public const int RENTAREL_Trash = 2130837977;

			public const int RENTAREL_UnlockEst = 2130837978;

			public const int RENTAREL_Unrelated_Damage = 2130837979;

			public const int RENTAREL_Vehicle = 2130837980;

			public const int valronix_activated_background_holo_light = 2130837981;

			public const int valronix_btn_check_holo_light = 2130837982;

			public const int valronix_btn_check_off_disabled_focused_holo_light = 2130837983;

			public const int valronix_btn_check_off_disabled_holo_light = 2130837984;

			public const int valronix_btn_check_off_focused_holo_light = 2130837985;

			public const int valronix_btn_check_off_holo_light = 2130837986;

			public const int valronix_btn_check_off_pressed_holo_light = 2130837987;

			public const int valronix_btn_check_on_disabled_focused_holo_light = 2130837988;

			public const int valronix_btn_check_on_disabled_holo_light = 2130837989;

			public const int valronix_btn_check_on_focused_holo_light = 2130837990;

			public const int valronix_btn_check_on_holo_light = 2130837991;

			public const int valronix_btn_check_on_pressed_holo_light = 2130837992;

			public const int valronix_btn_default_disabled_focused_holo_light = 2130837993;

			public const int valronix_btn_default_disabled_holo_light = 2130837994;

			public const int valronix_btn_default_focused_holo_light = 2130837995;

			public const int valronix_btn_default_holo_light = 2130837996;

			public const int valronix_btn_default_normal_holo_light = 2130837997;

			public const int valronix_btn_default_pressed_holo_light = 2130837998;

			public const int valronix_btn_orange_border = 2130837999;

			public const int valronix_btn_orange_border_disabled = 2130838000;

			public const int valronix_btn_orange_border_normal = 2130838001;

			public const int valronix_btn_orange_border_pressed = 2130838002;

			public const int valronix_btn_orange_border_text = 2130838003;

			public const int valronix_btn_orange_highlighted = 2130838004;

			public const int valronix_btn_orange_highlighted_normal = 2130838005;

			public const int valronix_btn_radio_holo_light = 2130838006;

			public const int valronix_btn_radio_off_disabled_focused_holo_light = 2130838007;

			public const int valronix_btn_radio_off_disabled_holo_light = 2130838008;

			public const int valronix_btn_radio_off_focused_holo_light = 2130838009;

			public const int valronix_btn_radio_off_holo_light = 2130838010;

			public const int valronix_btn_radio_off_pressed_holo_light = 2130838011;

			public const int valronix_btn_radio_on_disabled_focused_holo_light = 2130838012;

			public const int valronix_btn_radio_on_disabled_holo_light = 2130838013;

			public const int valronix_btn_radio_on_focused_holo_light = 2130838014;

			public const int valronix_btn_radio_on_holo_light = 2130838015;

			public const int valronix_btn_radio_on_pressed_holo_light = 2130838016;

			public const int valronix_btn_rating_star_off_focused_holo_light = 2130838017;

			public const int valronix_btn_rating_star_off_normal_holo_light = 2130838018;

			public const int valronix_btn_rating_star_off_pressed_holo_light = 2130838019;

			public const int valronix_btn_rating_star_on_focused_holo_light = 2130838020;

			public const int valronix_btn_rating_star_on_normal_holo_light = 2130838021;

			public const int valronix_btn_rating_star_on_pressed_holo_light = 2130838022;

			public const int valronix_btn_rounded_dark = 2130838023;

			public const int valronix_btn_rounded_dark_normal = 2130838024;

			public const int valronix_btn_rounded_dark_pressed = 2130838025;

			public const int valronix_btn_rounded_light = 2130838026;

			public const int valronix_btn_rounded_light_normal = 2130838027;

			public const int valronix_btn_rounded_light_pressed = 2130838028;

			public const int valronix_btn_toggle_holo_light = 2130838029;

			public const int valronix_btn_toggle_off_disabled_focused_holo_light = 2130838030;

			public const int valronix_btn_toggle_off_disabled_holo_light = 2130838031;

			public const int valronix_btn_toggle_off_focused_holo_light = 2130838032;

			public const int valronix_btn_toggle_off_normal_holo_light = 2130838033;

			public const int valronix_btn_toggle_off_pressed_holo_light = 2130838034;

			public const int valronix_btn_toggle_on_disabled_focused_holo_light = 2130838035;

			public const int valronix_btn_toggle_on_disabled_holo_light = 2130838036;

			public const int valronix_btn_toggle_on_focused_holo_light = 2130838037;

			public const int valronix_btn_toggle_on_normal_holo_light = 2130838038;

			public const int valronix_btn_toggle_on_pressed_holo_light = 2130838039;

			public const int valronix_darkgray_btn_default_disabled_focused_holo_light = 2130838040;

			public const int valronix_darkgray_btn_default_disabled_holo_light = 2130838041;

			public const int valronix_darkgray_btn_default_focused_holo_light = 2130838042;

			public const int valronix_darkgray_btn_default_holo_light = 2130838043;

			public const int valronix_darkgray_btn_default_normal_holo_light = 2130838044;

			public const int valronix_darkgray_btn_default_pressed_holo_light = 2130838045;

			public const int valronix_edit_text_holo_light = 2130838046;

			public const int valronix_fastscroll_thumb_default_holo = 2130838047;

			public const int valronix_fastscroll_thumb_holo = 2130838048;

			public const int valronix_fastscroll_thumb_pressed_holo = 2130838049;

			public const int valronix_ic_navigation_drawer = 2130838050;

			public const int valronix_item_background_holo_light = 2130838051;

			public const int valronix_label_rounded_blue = 2130838052;

			public const int valronix_list_activated_holo = 2130838053;

			public const int valronix_list_focused_holo = 2130838054;

			public const int valronix_list_longpressed_holo = 2130838055;

			public const int valronix_list_pressed_holo_light = 2130838056;

			public const int valronix_list_selector_background_transition_holo_light = 2130838057;

			public const int valronix_list_selector_disabled_holo_light = 2130838058;

			public const int valronix_list_selector_holo_light = 2130838059;

			public const int valronix_orange_btn_default_disabled_focused_holo_light = 2130838060;

			public const int valronix_orange_btn_default_disabled_holo_light = 2130838061;

			public const int valronix_orange_btn_default_focused_holo_light = 2130838062;

			public const int valronix_orange_btn_default_holo_light = 2130838063;

			public const int valronix_orange_btn_default_normal_holo_light = 2130838064;

			public const int valronix_orange_btn_default_pressed_holo_light = 2130838065;

			public const int valronix_progress_bg_holo_light = 2130838066;

			public const int valronix_progress_horizontal_holo_light = 2130838067;

			public const int valronix_progress_indeterminate_horizontal_holo_light = 2130838068;

			public const int valronix_progress_primary_holo_light = 2130838069;

			public const int valronix_progress_secondary_holo_light = 2130838070;

			public const int valronix_progressbar_indeterminate_holo1 = 2130838071;
			public const int valronix_progressbar_indeterminate_holo2 = 2130838072;
			public const int valronix_progressbar_indeterminate_holo3 = 2130838073;
			public const int valronix_progressbar_indeterminate_holo4 = 2130838074;
			public const int valronix_progressbar_indeterminate_holo5 = 2130838075;
			public const int valronix_progressbar_indeterminate_holo6 = 2130838076;
			public const int valronix_progressbar_indeterminate_holo7 = 2130838077;
			public const int valronix_progressbar_indeterminate_holo8 = 2130838078;
			public const int valronix_rate_star_big_half_holo_light = 2130838079;
			public const int valronix_rate_star_big_off_holo_light = 2130838080;
			public const int valronix_rate_star_big_on_holo_light = 2130838081;
			public const int valronix_rate_star_small_half_holo_light = 2130838082;

			public const int valronix_rate_star_small_off_holo_light = 2130838083;

			public const int valronix_rate_star_small_on_holo_light = 2130838084;

			public const int valronix_ratingbar_full_empty_holo_light = 2130838085;

			public const int valronix_ratingbar_full_filled_holo_light = 2130838086;

			public const int valronix_ratingbar_full_holo_light = 2130838087;

			public const int valronix_ratingbar_holo_light = 2130838088;

			public const int valronix_ratingbar_small_holo_light = 2130838089;

			public const int valronix_scrubber_control_disabled_holo = 2130838090;

			public const int valronix_scrubber_control_focused_holo = 2130838091;

			public const int valronix_scrubber_control_normal_holo = 2130838092;

			public const int valronix_scrubber_control_pressed_holo = 2130838093;

			public const int valronix_scrubber_control_selector_holo_light = 2130838094;

			public const int valronix_scrubber_primary_holo = 2130838095;

			public const int valronix_scrubber_progress_horizontal_holo_light = 2130838096;

			public const int valronix_scrubber_secondary_holo = 2130838097;

			public const int valronix_scrubber_track_holo_light = 2130838098;

			public const int valronix_spinner_background_holo_light = 2130838099;

			public const int valronix_spinner_default_holo_light = 2130838100;

			public const int valronix_spinner_disabled_holo_light = 2130838101;

			public const int valronix_spinner_focused_holo_light = 2130838102;

			public const int valronix_spinner_pressed_holo_light = 2130838103;

			public const int valronix_switch_bg_disabled_holo_light = 2130838104;

			public const int valronix_switch_bg_focused_holo_light = 2130838105;

			public const int valronix_switch_bg_holo_light = 2130838106;

			public const int valronix_switch_inner_holo_light = 2130838107;

			public const int valronix_switch_thumb_activated_holo_light = 2130838108;

			public const int valronix_switch_thumb_disabled_holo_light = 2130838109;

			public const int valronix_switch_thumb_holo_light = 2130838110;

			public const int valronix_switch_thumb_pressed_holo_light = 2130838111;

			public const int valronix_switch_track_holo_light = 2130838112;

			public const int valronix_tab_indicator_holo = 2130838113;

			public const int valronix_tab_selected_focused_holo = 2130838114;

			public const int valronix_tab_selected_holo = 2130838115;

			public const int valronix_tab_selected_pressed_holo = 2130838116;

			public const int valronix_tab_unselected_focused_holo = 2130838117;

			public const int valronix_tab_unselected_holo = 2130838118;

			public const int valronix_tab_unselected_pressed_holo = 2130838119;

			public const int valronix_text_select_handle_left = 2130838120;

			public const int valronix_text_select_handle_middle = 2130838121;

			public const int valronix_text_select_handle_right = 2130838122;

			public const int valronix_textfield_activated_holo_light = 2130838123;

			public const int valronix_textfield_default_holo_light = 2130838124;

			public const int valronix_textfield_disabled_focused_holo_light = 2130838125;

			public const int valronix_textfield_disabled_holo_light = 2130838126;

			public const int valronix_textfield_focused_holo_light = 2130838127;

			public const int places_ic_clear = 2130838128;

			public const int places_ic_search = 2130838129;

			public const int plus = 2130838130;

			public const int powered_by_google_dark = 2130838131;

			public const int powered_by_google_light = 2130838132;

			public const int progress_bg_valronix = 2130838133;

			public const int progress_horizontal_valronix = 2130838134;

			public const int progress_primary_valronix = 2130838135;

			public const int progress_secondary_valronix = 2130838136;

			public const int projectsiteusers_mapmarker = 2130838137;

			public const int RO_rentarel_ro_red = 2130838138;

			public const int round_text_background = 2130838139;

			public const int rounded_background = 2130838140;

			public const int roundedbg = 2130838141;

			public const int roundedbgdark = 2130838142;

			public const int save = 2130838143;

			public const int selectable_background_valronix = 2130838144;

			public const int spinner_ab_default_valronix = 2130838145;

			public const int spinner_ab_disabled_valronix = 2130838146;

			public const int spinner_ab_focused_valronix = 2130838147;

			public const int spinner_ab_pressed_valronix = 2130838148;

			public const int spinner_background_ab_valronix = 2130838149;

			public const int splash = 2130838150;

			public const int tab_indicator_ab_valronix = 2130838151;

			public const int tab_selected_focused_valronix = 2130838152;

			public const int tab_selected_valronix = 2130838153;

			public const int tab_selected_pressed_valronix = 2130838154;

			public const int tab_unselected_focused_valronix = 2130838155;

			public const int tab_unselected_valronix = 2130838156;

			public const int tab_unselected_pressed_valronix = 2130838157;
		}
	}
}
#pragma warning restore 1591
