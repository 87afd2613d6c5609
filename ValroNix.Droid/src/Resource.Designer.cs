#pragma warning disable 1591

namespace ValroNix.Droid
{

	public partial class Resource
	{
		public partial class Color
		{
			public const int abc_background_cache_hint_selector_material_dark = 2131231798;

			public const int abc_background_cache_hint_selector_material_light = 2131231799;

			public const int abc_btn_colored_borderless_text_material = 2131231800;

			public const int abc_btn_colored_text_material = 2131231801;

			public const int abc_color_highlight_material = 2131231802;

			public const int abc_hint_foreground_material_dark = 2131231803;

			public const int abc_hint_foreground_material_light = 2131231804;

			public const int abc_input_method_navigation_guard = 2131230768;

			public const int abc_primary_text_disable_only_material_dark = 2131231805;

			public const int abc_primary_text_disable_only_material_light = 2131231806;

			public const int abc_primary_text_material_dark = 2131231807;

			public const int abc_primary_text_material_light = 2131231808;

			public const int abc_search_url_text = 2131231809;

			public const int abc_search_url_text_normal = 2131230769;

			public const int abc_search_url_text_pressed = 2131230770;

			public const int abc_search_url_text_selected = 2131230771;

			public const int abc_secondary_text_material_dark = 2131231810;

			public const int abc_secondary_text_material_light = 2131231811;

			public const int abc_tint_btn_checkable = 2131231812;

			public const int abc_tint_default = 2131231813;

			public const int abc_tint_edittext = 2131231814;

			public const int abc_tint_seek_thumb = 2131231815;

			public const int abc_tint_spinner = 2131231816;

			public const int abc_tint_switch_thumb = 2131231817;

			public const int abc_tint_switch_track = 2131231818;

			public const int accent_material_dark = 2131230772;

			public const int accent_material_light = 2131230773;

			public const int air_force_blue = 2131231096;

			public const int algae_green = 2131231109;

			public const int alice_blue = 2131231531;

			public const int alien_green = 2131231127;

			public const int almond = 2131231525;

			public const int amber = 2131231687;

			public const int american_rose = 2131231636;

			public const int amethyst = 2131231234;

			public const int android_green = 2131231262;

			public const int anti_flash_white = 2131231535;

			public const int antique_brass = 2131231399;

			public const int antique_fuchsia = 2131231210;

			public const int antique_white = 2131231587;

			public const int app_blue = 2131230838;

			public const int app_dark_gray = 2131230841;

			public const int app_light_gray = 2131230839;

			public const int app_medium_gray = 2131230840;

			public const int app_orange = 2131230837;

			public const int apple_green = 2131231204;

			public const int apricot = 2131231598;

			public const int aqua = 2131230968;

			public const int aqua_marine = 2131231173;

			public const int army_brown = 2131231176;

			public const int army_green = 2131231067;

			public const int ash_grey = 2131231294;

			public const int asparagus = 2131231182;

			public const int atomic_tangerine = 2131231669;

			public const int aureolin = 2131231617;

			public const int aurometalsaurus = 2131231129;

			public const int avocado_green = 2131231295;

			public const int awesome = 2131231641;

			public const int aztech_purple = 2131231187;

			public const int azure = 2131230959;

			public const int azure_mist_web = 2131231533;

			public const int baby_blue = 2131231190;

			public const int baby_blue_eyes = 2131231256;

			public const int baby_pink = 2131231544;

			public const int background_floating_material_dark = 2131230774;

			public const int background_floating_material_light = 2131230775;

			public const int background_material_dark = 2131230776;

			public const int background_material_light = 2131230777;

			public const int ball_blue = 2131231000;

			public const int banana_mania = 2131231586;

			public const int banana_yellow = 2131231702;

			public const int bashful_pink = 2131231345;

			public const int basket_ball_orange = 2131231566;

			public const int battleship_grey = 2131230918;

			public const int bazaar = 2131231227;

			public const int bean_red = 2131231559;

			public const int beaver = 2131231250;

			public const int bee_yellow = 2131231503;

			public const int beer = 2131231594;

			public const int beetle_green = 2131231069;

			public const int beige = 2131231550;

			public const int bisque = 2131231703;

			public const int bistre = 2131231035;

			public const int bittersweet = 2131231623;

			public const int black = 2131230852;

			public const int black_cat = 2131230882;

			public const int black_cow = 2131231068;

			public const int black_eel = 2131231054;

			public const int blanched_almond = 2131231706;

			public const int blanchedalmond = 2131231707;

			public const int bleu_de_france = 2131231021;

			public const int blizzard_blue = 2131231280;

			public const int blond = 2131231588;

			public const int blood_red = 2131231162;

			public const int blossom_pink = 2131231576;

			public const int blue = 2131230935;

			public const int blue_angel = 2131231314;

			public const int blue_bell = 2131231258;

			public const int blue_diamond = 2131231074;

			public const int blue_dress = 2131230988;

			public const int blue_eyes = 2131230987;

			public const int blue_gray = 2131231229;

			public const int blue_green = 2131230976;

			public const int blue_hosta = 2131231147;

			public const int blue_ivy = 2131231019;

			public const int blue_jay = 2131231011;

			public const int blue_koi = 2131231111;

			public const int blue_lagoon = 2131231205;

			public const int blue_lotus = 2131231119;

			public const int blue_orchid = 2131230997;

			public const int blue_purple = 2131231191;

			public const int blue_ribbon = 2131231017;

			public const int blue_whale = 2131231024;

			public const int blue_zircon = 2131231089;

			public const int blueberry_blue = 2131230942;

			public const int blush = 2131231439;

			public const int blush_pink = 2131231488;

			public const int blush_red = 2131231479;

			public const int bole = 2131231154;

			public const int bondi_blue = 2131230961;

			public const int bone = 2131231466;

			public const int bottle_green = 2131230949;

			public const int boysenberry = 2131230920;

			public const int brandeis_blue = 2131230952;

			public const int brass = 2131231307;

			public const int brick_red = 2131231382;

			public const int bright_cerulean = 2131230994;

			public const int bright_foreground_disabled_material_dark = 2131230778;

			public const int bright_foreground_disabled_material_light = 2131230779;

			public const int bright_foreground_inverse_material_dark = 2131230780;

			public const int bright_foreground_inverse_material_light = 2131230781;

			public const int bright_foreground_material_dark = 2131230782;

			public const int bright_foreground_material_light = 2131230783;

			public const int bright_gold = 2131231613;

			public const int bright_green = 2131231116;

			public const int bright_lavender = 2131231332;

			public const int bright_maroon = 2131231349;

			public const int bright_neon_pink = 2131231540;

			public const int bright_pink = 2131231632;

			public const int bright_turquoise = 2131230974;

			public const int bright_ube = 2131231407;

			public const int brilliant_lavender = 2131231542;

			public const int brilliant_rose = 2131231651;

			public const int brink_pink = 2131231591;

			public const int british_racing_green = 2131230859;

			public const int bronze = 2131231398;

			public const int brown_bear = 2131231177;

			public const int brown_sugar = 2131231457;

			public const int bubble_gum = 2131231688;

			public const int bubbles = 2131231497;

			public const int buff = 2131231527;

			public const int bulgarian_rose = 2131230885;

			public const int burgundy = 2131231201;

			public const int burlywood = 2131231442;

			public const int burnt_orange = 2131231388;

			public const int burnt_pink = 2131231338;

			public const int burnt_sienna = 2131231501;

			public const int burnt_umber = 2131231192;

			public const int butterfly_blue = 2131231028;

			public const int button_material_dark = 2131230784;

			public const int button_material_light = 2131230785;

			public const int byzantine = 2131231327;

			public const int byzantium = 2131230904;

			public const int cadet = 2131230886;

			public const int cadet_blue = 2131231100;

			public const int cadet_grey = 2131231213;

			public const int cadillac_pink = 2131231464;

			public const int cadmium_green = 2131230950;

			public const int cadmium_orange = 2131231514;

			public const int cadmium_red = 2131231458;

			public const int cadmium_yellow = 2131231714;

			public const int cafe_noir = 2131231066;

			public const int cal_poly_pomona_green = 2131230995;

			public const int cambridge_blue = 2131231260;

			public const int camel_brown = 2131231342;

			public const int camouflage_green = 2131231152;

			public const int canary = 2131231724;

			public const int canary_yellow = 2131231708;

			public const int candy_apple_red = 2131231637;

			public const int candy_pink = 2131231471;

			public const int cantaloupe = 2131231676;

			public const int capri = 2131230962;

			public const int caput_mortuum = 2131230894;

			public const int caramel = 2131231365;

			public const int carbon_gray = 2131231106;

			public const int cardinal = 2131231356;

			public const int cardview_dark_background = 2131230763;

			public const int cardview_light_background = 2131230764;

			public const int cardview_shadow_end_color = 2131230765;

			public const int cardview_shadow_start_color = 2131230766;

			public const int caribbean_green = 2131230963;

			public const int carmine = 2131231630;

			public const int carmine_pink = 2131231507;

			public const int carmine_red = 2131231628;

			public const int carnation_pink_one = 2131231339;

			public const int carnation_pink_three = 2131231677;

			public const int carnation_pink_two = 2131231560;

			public const int carolina_blue = 2131231236;

			public const int carrot_orange = 2131231515;

			public const int celadon = 2131231279;

			public const int celeste = 2131231297;

			public const int celestial_blue = 2131231063;

			public const int cerise_pink = 2131231510;

			public const int cerulean = 2131230958;

			public const int cerulean_blue = 2131231008;

			public const int cg_blue = 2131230957;

			public const int cg_red = 2131231446;

			public const int chamoisee = 2131231252;

			public const int champagne = 2131231578;

			public const int charcoal = 2131231027;

			public const int chartreuse = 2131231196;

			public const int cherry = 2131231438;

			public const int cherry_blossom_pink = 2131231684;

			public const int cherry_red = 2131231344;

			public const int chestnut = 2131231397;

			public const int chestnut_red = 2131231350;

			public const int chilli_pepper = 2131231337;

			public const int chocolate = 2131231409;

			public const int chrome_yellow = 2131231678;

			public const int cinereous = 2131231228;

			public const int cinnabar = 2131231463;

			public const int citrine = 2131231474;

			public const int classic_rose = 2131231597;

			public const int cloudy_gray = 2131231128;

			public const int clover_green = 2131231036;

			public const int cobalt = 2131230943;

			public const int cobalt_blue = 2131230938;

			public const int coffee = 2131231131;

			public const int columbia_blue = 2131231242;

			public const int com_facebook_blue = 2131230743;

			public const int com_facebook_button_background_color = 2131230744;

			public const int com_facebook_button_background_color_disabled = 2131230745;

			public const int com_facebook_button_background_color_focused = 2131230746;

			public const int com_facebook_button_background_color_focused_disabled = 2131230747;

			public const int com_facebook_button_background_color_pressed = 2131230748;

			public const int com_facebook_button_background_color_selected = 2131230749;

			public const int com_facebook_button_border_color_focused = 2131230750;

			public const int com_facebook_button_login_background_color = 2131230751;

			public const int com_facebook_button_login_silver_background_color = 2131230752;

			public const int com_facebook_button_login_silver_background_color_pressed = 2131230753;

			public const int com_facebook_button_send_background_color = 2131230754;

			public const int com_facebook_button_send_background_color_pressed = 2131230755;

			public const int com_facebook_button_text_color = 2131231819;

			public const int com_facebook_device_auth_text = 2131230756;

			public const int com_facebook_likeboxcountview_border_color = 2131230757;

			public const int com_facebook_likeboxcountview_text_color = 2131230758;

			public const int com_facebook_likeview_text_color = 2131230759;

			public const int com_facebook_messenger_blue = 2131230760;

			public const int com_facebook_send_button_text_color = 2131231820;

			public const int com_facebook_share_button_text_color = 2131230761;

			public const int com_smart_login_code = 2131230762;

			public const int common_action_bar_splitter = 2131230734;

			public const int common_google_signin_btn_text_dark = 2131231821;

			public const int common_google_signin_btn_text_dark_default = 2131230735;

			public const int common_google_signin_btn_text_dark_disabled = 2131230737;

			public const int common_google_signin_btn_text_dark_focused = 2131230738;

			public const int common_google_signin_btn_text_dark_pressed = 2131230736;

			public const int common_google_signin_btn_text_light = 2131231822;

			public const int common_google_signin_btn_text_light_default = 2131230739;

			public const int common_google_signin_btn_text_light_disabled = 2131230741;

			public const int common_google_signin_btn_text_light_focused = 2131230742;

			public const int common_google_signin_btn_text_light_pressed = 2131230740;

			public const int common_plus_signin_btn_text_dark = 2131231823;

			public const int common_plus_signin_btn_text_dark_default = 2131230726;

			public const int common_plus_signin_btn_text_dark_disabled = 2131230728;

			public const int common_plus_signin_btn_text_dark_focused = 2131230729;

			public const int common_plus_signin_btn_text_dark_pressed = 2131230727;

			public const int common_plus_signin_btn_text_light = 2131231824;

			public const int common_plus_signin_btn_text_light_default = 2131230730;

			public const int common_plus_signin_btn_text_light_disabled = 2131230732;

			public const int common_plus_signin_btn_text_light_focused = 2131230733;

			public const int common_plus_signin_btn_text_light_pressed = 2131230731;

			public const int construction_cone_orange = 2131231565;

			public const int cookie_brown = 2131231369;

			public const int cool_black = 2131230930;

			public const int cool_grey = 2131231202;

			public const int copper = 2131231315;

			public const int copper_rose = 2131230929;

			public const int coquelicot = 2131231645;

			public const int coral = 2131231661;

			public const int coral_blue = 2131231287;

			public const int coral_pink = 2131231567;

			public const int coral_red = 2131231646;

			public const int cordovan = 2131231188;

			public const int corn = 2131231599;

			public const int corn_yellow = 2131231711;

			public const int cornell_red = 2131231298;

			public const int cornflower = 2131231239;

			public const int cornflower_blue = 2131231108;

			public const int cornsilk = 2131231716;

			public const int cosmic_latte = 2131231717;

			public const int cotton_candy = 2131231608;

			public const int cranberry = 2131231247;

			public const int cream = 2131231726;

			public const int crimson = 2131231432;

			public const int crimson_glory = 2131231330;

			public const int crimson_red = 2131230926;

			public const int crocus_purple = 2131231212;

			public const int crystal_blue = 2131231094;

			public const int cyan = 2131230969;

			public const int cyan_opaque = 2131231214;

			public const int daffodil = 2131231722;

			public const int dandelion = 2131231528;

			public const int dark_blue = 2131230931;

			public const int dark_brown = 2131230898;

			public const int dark_byzantium = 2131231095;

			public const int dark_candy_apple_red = 2131231261;

			public const int dark_cerulean = 2131230972;

			public const int dark_chestnut = 2131230924;

			public const int dark_coral = 2131231396;

			public const int dark_cyan = 2131230960;

			public const int dark_electric_blue = 2131230887;

			public const int dark_forrest_green = 2131230877;

			public const int dark_goldenrod = 2131231316;

			public const int dark_gray = 2131231273;

			public const int dark_green = 2131230867;

			public const int dark_jungle_green = 2131230990;

			public const int dark_khaki = 2131231328;

			public const int dark_lavender = 2131231138;

			public const int dark_magenta = 2131231198;

			public const int dark_midnight_blue = 2131230856;

			public const int dark_olive_green = 2131231084;

			public const int dark_orange = 2131231664;

			public const int dark_orchid = 2131231232;

			public const int dark_pastel_blue = 2131231146;

			public const int dark_pastel_green = 2131230971;

			public const int dark_pastel_purple = 2131231222;

			public const int dark_pastel_red = 2131231343;

			public const int dark_pink = 2131231493;

			public const int dark_powder_blue = 2131230857;

			public const int dark_raspberry = 2131230919;

			public const int dark_red = 2131231197;

			public const int dark_salmon = 2131231502;

			public const int dark_scarlet = 2131230891;

			public const int dark_sea_green = 2131231207;

			public const int dark_sienna = 2131231032;

			public const int dark_slate_blue = 2131231057;

			public const int dark_slate_gray = 2131231003;

			public const int dark_spring_green = 2131230874;

			public const int dark_tan = 2131230921;

			public const int dark_tangerine = 2131231679;

			public const int dark_terra_cotta = 2131231387;

			public const int dark_turquoise = 2131230964;

			public const int dark_violet = 2131231179;

			public const int dartmouth_green = 2131230948;

			public const int davy_grey = 2131230890;

			public const int debian_red = 2131231419;

			public const int deep_carmine = 2131231271;

			public const int deep_carmine_pink = 2131231523;

			public const int deep_carrot_orange = 2131231500;

			public const int deep_cerise = 2131231426;

			public const int deep_champagne = 2131231579;

			public const int deep_chestnut = 2131231318;

			public const int deep_coffee = 2131230905;

			public const int deep_fuchsia = 2131231341;

			public const int deep_jungle_green = 2131230944;

			public const int deep_lilac = 2131231233;

			public const int deep_magenta = 2131231385;

			public const int deep_peach = 2131231691;

			public const int deep_pink = 2131231638;

			public const int deep_saffron = 2131231668;

			public const int deep_sky_blue = 2131231031;

			public const int denim = 2131230986;

			public const int denim_blue = 2131231155;

			public const int desert_sand = 2131231516;

			public const int design_bottom_navigation_shadow_color = 2131230826;

			public const int design_error = 2131231825;

			public const int design_fab_shadow_end_color = 2131230827;

			public const int design_fab_shadow_mid_color = 2131230828;

			public const int design_fab_shadow_start_color = 2131230829;

			public const int design_fab_stroke_end_inner_color = 2131230830;

			public const int design_fab_stroke_end_outer_color = 2131230831;

			public const int design_fab_stroke_top_inner_color = 2131230832;

			public const int design_fab_stroke_top_outer_color = 2131230833;

			public const int design_snackbar_background_color = 2131230834;

			public const int design_textinput_error_color_dark = 2131230835;

			public const int design_textinput_error_color_light = 2131230836;

			public const int design_tint_password_toggle = 2131231826;

			public const int dim_foreground_disabled_material_dark = 2131230786;

			public const int dim_foreground_disabled_material_light = 2131230787;

			public const int dim_foreground_material_dark = 2131230788;

			public const int dim_foreground_material_light = 2131230789;

			public const int dim_gray = 2131230903;

			public const int dimorphotheca_magenta = 2131231462;

			public const int dodger_blue = 2131230996;

			public const int dogwood_rose = 2131231420;

			public const int dollar_bill_green = 2131231180;

			public const int dragon_green = 2131231122;

			public const int drawer_background = 2131230844;

			public const int drawer_item_text_color = 2131230845;

			public const int duke_blue = 2131230932;

			public const int dull_purple = 2131231170;

			public const int earth_blue = 2131230933;

			public const int earth_yellow = 2131231451;

			public const int eggplant = 2131230895;

			public const int eggshell = 2131231530;

			public const int egyptian_blue = 2131230982;

			public const int electric_blue = 2131231240;

			public const int electric_crimson = 2131231629;

			public const int electric_green = 2131230965;

			public const int electric_indigo = 2131231130;

			public const int electric_lavender = 2131231543;

			public const int electric_purple = 2131231331;

			public const int electric_ultramarine = 2131231039;

			public const int electric_violet = 2131231206;

			public const int emerald = 2131231078;

			public const int emerald_green = 2131231101;

			public const int eton_blue = 2131231224;

			public const int fall_leaf_brown = 2131231373;

			public const int falu_red = 2131230911;

			public const int famous = 2131231633;

			public const int fandango = 2131231304;

			public const int fashion_fuchsia = 2131231538;

			public const int fawn = 2131231480;

			public const int feldgrau = 2131231072;

			public const int fern = 2131231133;

			public const int fern_green = 2131231113;

			public const int ferrari_red = 2131231558;

			public const int field_drab = 2131231125;

			public const int fire_engine_red = 2131231400;

			public const int firebrick = 2131231293;

			public const int flame = 2131231455;

			public const int flamingo_pink = 2131231606;

			public const int flavescent = 2131231563;

			public const int flax = 2131231520;

			public const int floral_white = 2131231719;

			public const int fluorescent_pink = 2131231639;

			public const int fluorescent_yellow = 2131231393;

			public const int folly = 2131231631;

			public const int foreground_material_dark = 2131230790;

			public const int foreground_material_light = 2131230791;

			public const int forest_green = 2131231001;

			public const int french_beige = 2131231266;

			public const int french_blue = 2131230953;

			public const int french_lilac = 2131231181;

			public const int french_rose = 2131231555;

			public const int frog_green = 2131231237;

			public const int fuchsia = 2131231634;

			public const int fuchsia_pink = 2131231660;

			public const int fulvous = 2131231472;

			public const int fuzzy_wuzzy = 2131231390;

			public const int gainsboro = 2131231435;

			public const int gamboge = 2131231473;

			public const int ghost_white = 2131231571;

			public const int ginger = 2131231291;

			public const int ginger_brown = 2131231376;

			public const int glaucous = 2131231103;

			public const int glitter = 2131231492;

			public const int gold = 2131231415;

			public const int golden = 2131231505;

			public const int golden_brown = 2131230928;

			public const int golden_poppy = 2131231607;

			public const int golden_yellow = 2131231700;

			public const int goldenrod = 2131231517;

			public const int granite = 2131231178;

			public const int granny_smith_apple = 2131231270;

			public const int grape = 2131231097;

			public const int grapefruit = 2131231433;

			public const int gray_area = 2131230846;

			public const int gray_asparagus = 2131230884;

			public const int gray_cloud = 2131231310;

			public const int gray_dolphin = 2131231093;

			public const int gray_goose = 2131231408;

			public const int gray_wolf = 2131231076;

			public const int grayish_turquoise = 2131231098;

			public const int green_apple = 2131231070;

			public const int green_blue = 2131230983;

			public const int green_onion = 2131231121;

			public const int green_peas = 2131231189;

			public const int green_snake = 2131231126;

			public const int green_thumb = 2131231308;

			public const int green_yellow = 2131231283;

			public const int greenish_blue = 2131231018;

			public const int grey = 2131230914;

			public const int grullo = 2131231272;

			public const int gunmetal = 2131231015;

			public const int guppie_green = 2131230966;

			public const int halaya_ube = 2131230899;

			public const int halloween_orange = 2131231485;

			public const int han_blue = 2131231051;

			public const int han_purple = 2131231080;

			public const int hansa_yellow = 2131231504;

			public const int harlequin = 2131231040;

			public const int harvard_crimson = 2131231374;

			public const int harvest_gold = 2131231429;

			public const int hazel_green = 2131231105;

			public const int heliotrope = 2131231444;

			public const int heliotrope_purple = 2131231414;

			public const int highlighted_text_material_dark = 2131230792;

			public const int highlighted_text_material_light = 2131230793;

			public const int hollywood_cerise = 2131231539;

			public const int honeydew = 2131231532;

			public const int hooker_green = 2131231062;

			public const int hot_magenta = 2131231640;

			public const int hot_pink = 2131231556;

			public const int hummingbird_green = 2131231172;

			public const int hunter_green = 2131231026;

			public const int iceberg = 2131231086;

			public const int icterine = 2131231609;

			public const int iguana_green = 2131231243;

			public const int inchworm = 2131231296;

			public const int india_green = 2131230873;

			public const int indian_yellow = 2131231465;

			public const int indigo = 2131231065;

			public const int international_klein_blue = 2131230939;

			public const int international_orange = 2131231649;

			public const int iris = 2131231091;

			public const int isabelline = 2131231546;

			public const int islamic_green = 2131230866;

			public const int ivory = 2131231728;

			public const int jade = 2131231099;

			public const int jasmine = 2131231569;

			public const int jasmine_purple = 2131231257;

			public const int jasper = 2131231421;

			public const int jazzberry_jam = 2131231264;

			public const int jeans_blue = 2131231253;

			public const int jellyfish = 2131231055;

			public const int jet_gray = 2131231104;

			public const int jonquil = 2131231581;

			public const int june_bud = 2131231329;

			public const int jungle_green = 2131231007;

			public const int kelly_green = 2131231071;

			public const int khaki = 2131231354;

			public const int khaki_rose = 2131231363;

			public const int ku_crimson = 2131231498;

			public const int la_salle_green = 2131230871;

			public const int languid_lavender = 2131231417;

			public const int lapis_blue = 2131230985;

			public const int lapis_lazuli = 2131231005;

			public const int laser_lemon = 2131231625;

			public const int laurel_green = 2131231274;

			public const int lava = 2131231401;

			public const int lava_red = 2131231468;

			public const int lavender = 2131231491;

			public const int lavender_blue = 2131231392;

			public const int lavender_blush = 2131231710;

			public const int lavender_gray = 2131231361;

			public const int lavender_indigo = 2131231220;

			public const int lavender_magenta = 2131231518;

			public const int lavender_pink = 2131231593;

			public const int lavender_pinocchio = 2131231508;

			public const int lavender_purple = 2131231223;

			public const int lavender_rose = 2131231592;

			public const int lawn_green = 2131231184;

			public const int lemon = 2131231715;

			public const int lemon_chiffon = 2131231718;

			public const int lemon_lime = 2131231333;

			public const int lemon_yellow = 2131231712;

			public const int light_apricot = 2131231614;

			public const int light_aquamarine = 2131231219;

			public const int light_background = 2131230843;

			public const int light_blue = 2131231282;

			public const int light_brown = 2131231305;

			public const int light_carmine_pink = 2131231484;

			public const int light_coral = 2131231526;

			public const int light_cornflower_blue = 2131231218;

			public const int light_crimson = 2131231548;

			public const int light_cyan = 2131231449;

			public const int light_fuchsia_pink = 2131231575;

			public const int light_goldenrod_yellow = 2131231590;

			public const int light_gray = 2131231412;

			public const int light_green = 2131231209;

			public const int light_jade = 2131231355;

			public const int light_khaki = 2131231529;

			public const int light_pastel_purple = 2131231292;

			public const int light_pink = 2131231683;

			public const int light_salmon = 2131231672;

			public const int light_salmon_pink = 2131231670;

			public const int light_sea_green = 2131231037;

			public const int light_sky_blue = 2131231183;

			public const int light_slate = 2131231394;

			public const int light_slate_blue = 2131231139;

			public const int light_slate_gray = 2131230908;

			public const int light_steel_blue = 2131231137;

			public const int light_taupe = 2131231301;

			public const int light_thulian_pink = 2131231487;

			public const int light_yellow = 2131231727;

			public const int lilac = 2131231372;

			public const int lime_green = 2131231045;

			public const int lincoln_green = 2131230876;

			public const int linen = 2131231589;

			public const int lipstick_pink = 2131231360;

			public const int liver = 2131231082;

			public const int love_red = 2131231467;

			public const int lovely_purple = 2131231166;

			public const int lust = 2131231483;

			public const int macaroni_and_cheese = 2131231686;

			public const int magenta = 2131231635;

			public const int magic_mint = 2131231276;

			public const int magnolia = 2131231570;

			public const int mahogany = 2131231334;

			public const int maize = 2131231600;

			public const int majorelle_blue = 2131231102;

			public const int malachite = 2131230975;

			public const int manatee = 2131231226;

			public const int mango_orange = 2131231662;

			public const int mango_tango = 2131231663;

			public const int mantis = 2131231144;

			public const int marble_blue = 2131231085;

			public const int maroon = 2131230915;

			public const int mascaw_blue_green = 2131231049;

			public const int material_blue_grey_800 = 2131230794;

			public const int material_blue_grey_900 = 2131230795;

			public const int material_blue_grey_950 = 2131230796;

			public const int material_deep_teal_200 = 2131230797;

			public const int material_deep_teal_500 = 2131230798;

			public const int material_grey_100 = 2131230799;

			public const int material_grey_300 = 2131230800;

			public const int material_grey_50 = 2131230801;

			public const int material_grey_600 = 2131230802;

			public const int material_grey_800 = 2131230803;

			public const int material_grey_850 = 2131230804;

			public const int material_grey_900 = 2131230805;

			public const int mauve = 2131231448;

			public const int mauvelous = 2131231524;

			public const int maya_blue = 2131231142;

			public const int meat_brown = 2131231481;

			public const int medium_aquamarine = 2131231115;

			public const int medium_blue = 2131230934;

			public const int medium_candy_apple_red = 2131231453;

			public const int medium_champagne = 2131231536;

			public const int medium_electric_blue = 2131230869;

			public const int medium_forest_green = 2131230879;

			public const int medium_jungle_green = 2131230991;

			public const int medium_lavender_magenta = 2131231436;

			public const int medium_orchid = 2131231319;

			public const int medium_persian_blue = 2131230947;

			public const int medium_purple = 2131231216;

			public const int medium_red_violet = 2131231321;

			public const int medium_sea_green = 2131231033;

			public const int medium_slate_blue = 2131231158;

			public const int medium_spring_bud = 2131231378;

			public const int medium_spring_green = 2131230880;

			public const int medium_taupe = 2131231117;

			public const int medium_teal_blue = 2131230945;

			public const int medium_turquoise = 2131231060;

			public const int medium_violet_red = 2131231379;

			public const int melon = 2131231612;

			public const int metallic_silver = 2131231324;

			public const int midnight = 2131231010;

			public const int midnight_blue = 2131230875;

			public const int midnight_green = 2131230861;

			public const int mikado_yellow = 2131231689;

			public const int milk_white = 2131231624;

			public const int mint = 2131231038;

			public const int mint_cream = 2131231552;

			public const int mint_green = 2131231231;

			public const int mist_blue = 2131231107;

			public const int misty_rose = 2131231596;

			public const int moccasin = 2131230916;

			public const int mocha = 2131231061;

			public const int moonstone_blue = 2131231141;

			public const int mordant_red_19 = 2131231284;

			public const int moss_green = 2131231281;

			public const int mountain_meadow = 2131231020;

			public const int mountbatten_pink = 2131231235;

			public const int msu_green = 2131230989;

			public const int mulberry = 2131231362;

			public const int mustard = 2131231698;

			public const int myrtle = 2131230999;

			public const int nadeshiko_pink = 2131231557;

			public const int napier_green = 2131231009;

			public const int naples_yellow = 2131231582;

			public const int navajo_white = 2131231699;

			public const int navy_blue = 2131230853;

			public const int nebula_green = 2131231090;

			public const int neon_carrot = 2131231674;

			public const int neon_fuchsia = 2131231622;

			public const int neon_green = 2131231029;

			public const int neon_pink = 2131231547;

			public const int non_photo_blue = 2131231263;

			public const int north_texas_green = 2131230870;

			public const int northern_lights_blue = 2131231153;

			public const int notification_action_color_filter = 2131230767;

			public const int notification_icon_bg_color = 2131230806;

			public const int notification_material_background_media_default_color = 2131230807;

			public const int oak_brown = 2131230912;

			public const int ocean_blue = 2131231013;

			public const int ocean_boat_blue = 2131230956;

			public const int ochre = 2131231391;

			public const int office_green = 2131230864;

			public const int oil = 2131231030;

			public const int old_gold = 2131231403;

			public const int old_lace = 2131231618;

			public const int old_lavender = 2131230909;

			public const int old_mauve = 2131230900;

			public const int old_rose = 2131231335;

			public const int olive = 2131230913;

			public const int olive_drab = 2131231123;

			public const int olive_green = 2131231320;

			public const int olivine = 2131231238;

			public const int onyx = 2131230977;

			public const int opera_mauve = 2131231312;

			public const int orange = 2131231675;

			public const int orange_peel = 2131231671;

			public const int orange_red = 2131231648;

			public const int orange_salmon = 2131231358;

			public const int orange_yellow = 2131231568;

			public const int orchid = 2131231427;

			public const int outer_space = 2131231042;

			public const int outrageous_orange = 2131231657;

			public const int oxford_blue = 2131230854;

			public const int pacific_blue = 2131230993;

			public const int paid_invoice_background = 2131230847;

			public const int pakistan_green = 2131230862;

			public const int palatinate_blue = 2131231006;

			public const int palatinate_purple = 2131230902;

			public const int pale_aqua = 2131231325;

			public const int pale_blue = 2131231288;

			public const int pale_blue_lily = 2131231405;

			public const int pale_brown = 2131230925;

			public const int pale_carmine = 2131231286;

			public const int pale_cerulean = 2131231241;

			public const int pale_chestnut = 2131231437;

			public const int pale_copper = 2131231428;

			public const int pale_cornflower_blue = 2131231278;

			public const int pale_gold = 2131231489;

			public const int pale_goldenrod = 2131231522;

			public const int pale_green = 2131231230;

			public const int pale_lavender = 2131231434;

			public const int pale_magenta = 2131231574;

			public const int pale_pink = 2131231584;

			public const int pale_red_violet = 2131231430;

			public const int pale_robin_egg_blue = 2131231225;

			public const int pale_silver = 2131231377;

			public const int pale_spring_bud = 2131231513;

			public const int pale_taupe = 2131231323;

			public const int pansy_purple = 2131231149;

			public const int papaya_orange = 2131231478;

			public const int papaya_whip = 2131231709;

			public const int parchment = 2131231725;

			public const int paris_green = 2131231079;

			public const int pastel_blue = 2131231303;

			public const int pastel_brown = 2131230917;

			public const int pastel_gray = 2131231404;

			public const int pastel_green = 2131231148;

			public const int pastel_magenta = 2131231541;

			public const int pastel_orange = 2131231682;

			public const int pastel_pink = 2131231694;

			public const int pastel_purple = 2131231302;

			public const int pastel_red = 2131231656;

			public const int pastel_violet = 2131231383;

			public const int pastel_yellow = 2131231619;

			public const int payne_grey = 2131230888;

			public const int valronix_alert_red = 2131230851;

			public const int valronix_darkgray_color = 2131230848;

			public const int valronix_dim_orange_color = 2131230850;

			public const int valronix_orange_color = 2131230849;

			public const int peach = 2131231704;

			public const int peach_puff = 2131231697;

			public const int peach_yellow = 2131231585;

			public const int pearl = 2131231506;

			public const int pearl_aqua = 2131231186;

			public const int peridot = 2131231490;

			public const int persian_blue = 2131230992;

			public const int persian_indigo = 2131231022;

			public const int persian_orange = 2131231424;

			public const int persian_pink = 2131231561;

			public const int persian_plum = 2131231132;

			public const int persian_red = 2131231386;

			public const int persian_rose = 2131231620;

			public const int phthalo_blue = 2131230936;

			public const int phthalo_green = 2131230872;

			public const int pig_pink = 2131231615;

			public const int piggy_pink = 2131231616;

			public const int pine_green = 2131230970;

			public const int pink = 2131231577;

			public const int pink_bow = 2131231359;

			public const int pink_bubblegum = 2131231701;

			public const int pink_cupcake = 2131231470;

			public const int pink_daisy = 2131231494;

			public const int pink_flamingo = 2131231604;

			public const int pink_lemonade = 2131231469;

			public const int pink_pearl = 2131231496;

			public const int pink_rose = 2131231495;

			public const int pink_sherbet = 2131231562;

			public const int pistachio = 2131231217;

			public const int pistachio_green = 2131231245;

			public const int place_autocomplete_prediction_primary_text = 2131230722;

			public const int place_autocomplete_prediction_primary_text_highlight = 2131230723;

			public const int place_autocomplete_prediction_secondary_text = 2131230724;

			public const int place_autocomplete_search_hint = 2131230721;

			public const int place_autocomplete_search_text = 2131230720;

			public const int place_autocomplete_separator = 2131230725;

			public const int platinum = 2131231482;

			public const int plum = 2131231317;

			public const int plum_pie = 2131231159;

			public const int plum_purple = 2131230893;

			public const int plum_velvet = 2131231160;

			public const int portland_orange = 2131231652;

			public const int powder_blue = 2131231367;

			public const int primary_dark_material_dark = 2131230808;

			public const int primary_dark_material_light = 2131230809;

			public const int primary_material_dark = 2131230810;

			public const int primary_material_light = 2131230811;

			public const int primary_text_default_material_dark = 2131230812;

			public const int primary_text_default_material_light = 2131230813;

			public const int primary_text_disabled_material_dark = 2131230814;

			public const int primary_text_disabled_material_light = 2131230815;

			public const int princeton_orange = 2131231666;

			public const int prussian_blue = 2131230855;

			public const int psychedelic_purple = 2131231443;

			public const int puce = 2131231171;

			public const int pumpkin = 2131231659;

			public const int pumpkin_orange = 2131231564;

			public const int purple = 2131230910;

			public const int purple_amethyst = 2131231124;

			public const int purple_daffodil = 2131231290;

			public const int purple_dragon = 2131231353;

			public const int purple_flower = 2131231267;

			public const int purple_haze = 2131231073;

			public const int purple_heart = 2131231118;

			public const int purple_iris = 2131231087;

			public const int purple_jam = 2131231120;

			public const int purple_mimosa = 2131231246;

			public const int purple_monster = 2131231053;

			public const int purple_mountain_majesty = 2131231244;

			public const int purple_pizzazz = 2131231621;

			public const int purple_sage_bush = 2131231156;

			public const int purple_taupe = 2131231075;

			public const int radical_red = 2131231644;

			public const int raspberry = 2131231459;

			public const int raspberry_glace = 2131231211;

			public const int raspberry_pink = 2131231454;

			public const int raspberry_rose = 2131231299;

			public const int raw_sienna = 2131231416;

			public const int razzle_dazzle_rose = 2131231643;

			public const int razzmatazz = 2131231460;

			public const int red = 2131231626;

			public const int red_brown = 2131231265;

			public const int red_dirt = 2131231169;

			public const int red_fox = 2131231351;

			public const int red_orange = 2131231650;

			public const int red_violet = 2131231368;

			public const int red_wine = 2131230927;

			public const int rich_black = 2131230858;

			public const int rich_carmine = 2131231418;

			public const int rich_electric_blue = 2131230973;

			public const int rich_lilac = 2131231309;

			public const int rich_maroon = 2131231289;

			public const int rifle_green = 2131230883;

			public const int ripple_material_dark = 2131230816;

			public const int ripple_material_light = 2131230817;

			public const int robin_egg_blue = 2131230998;

			public const int rogue_pink = 2131231340;

			public const int rose = 2131231499;

			public const int rose_bonbon = 2131231572;

			public const int rose_ebony = 2131230901;

			public const int rose_gold = 2131231311;

			public const int rose_madder = 2131231461;

			public const int rose_pink = 2131231654;

			public const int rose_quartz = 2131231275;

			public const int rose_taupe = 2131231208;

			public const int rose_vale = 2131231277;

			public const int rosewood = 2131231110;

			public const int rosso_corsa = 2131231413;

			public const int rosy_brown = 2131231300;

			public const int rosy_finch = 2131231168;

			public const int royal_azure = 2131230941;

			public const int royal_blue = 2131231012;

			public const int royal_fuchsia = 2131231380;

			public const int royal_purple = 2131231150;

			public const int rubber_ducky_yellow = 2131231696;

			public const int ruby = 2131231445;

			public const int ruby_red = 2131231553;

			public const int ruddy = 2131231627;

			public const int ruddy_brown = 2131231322;

			public const int ruddy_pink = 2131231450;

			public const int rufous = 2131231269;

			public const int russet = 2131231174;

			public const int rust = 2131231352;

			public const int sacramento_state_green = 2131230946;

			public const int saddle_brown = 2131231199;

			public const int safety_orange = 2131231655;

			public const int saffron = 2131231595;

			public const int saint_patrick_blue = 2131231002;

			public const int salad_green = 2131231255;

			public const int salmon = 2131231665;

			public const int salmon_pink = 2131231667;

			public const int sand = 2131231347;

			public const int sandstone = 2131231151;

			public const int sandstorm = 2131231511;

			public const int sandy_brown = 2131231519;

			public const int sandy_taupe = 2131230923;

			public const int sangria = 2131231164;

			public const int sap_green = 2131231077;

			public const int sapphire = 2131230979;

			public const int sapphire_blue = 2131231004;

			public const int satin_sheen_gold = 2131231384;

			public const int scarlet = 2131231642;

			public const int school_bus_yellow = 2131231695;

			public const int screamin_green = 2131231145;

			public const int sea_blue = 2131231348;

			public const int sea_green = 2131231016;

			public const int sea_turtle_green = 2131231047;

			public const int seal_brown = 2131230878;

			public const int seashell = 2131231713;

			public const int seaweed_green = 2131231046;

			public const int secondary_text_default_material_dark = 2131230818;

			public const int secondary_text_default_material_light = 2131230819;

			public const int secondary_text_disabled_material_dark = 2131230820;

			public const int secondary_text_disabled_material_light = 2131230821;

			public const int sedona = 2131231389;

			public const int selective_yellow = 2131231685;

			public const int sepia = 2131231167;

			public const int shadow = 2131231195;

			public const int shamrock = 2131231052;

			public const int shamrock_green = 2131231025;

			public const int shocking_orange = 2131231477;

			public const int shocking_pink = 2131231601;

			public const int sienna = 2131231193;

			public const int silk_blue = 2131231059;

			public const int silver = 2131231336;

			public const int sinopia = 2131231381;

			public const int skobeloff = 2131230863;

			public const int sky_blue = 2131231114;

			public const int sky_magenta = 2131231402;

			public const int slate_blue = 2131231140;

			public const int slate_gray = 2131230906;

			public const int slime_green = 2131231326;

			public const int smokey_gray = 2131231135;

			public const int smokey_topaz = 2131231215;

			public const int smoky_black = 2131230981;

			public const int snow = 2131231720;

			public const int spiro_disco_ball = 2131230980;

			public const int spring_bud = 2131231268;

			public const int spring_green = 2131231064;

			public const int steel_blue = 2131231058;

			public const int stil_de_grain_yellow = 2131231583;

			public const int stoplight_go_green = 2131231088;

			public const int straw = 2131231475;

			public const int sun_yellow = 2131231705;

			public const int sunglow = 2131231693;

			public const int sunrise_orange = 2131231486;

			public const int sunset = 2131231580;

			public const int sunset_orange = 2131231611;

			public const int switch_thumb_disabled_material_dark = 2131230822;

			public const int switch_thumb_disabled_material_light = 2131230823;

			public const int switch_thumb_material_dark = 2131231827;

			public const int switch_thumb_material_light = 2131231828;

			public const int switch_thumb_normal_material_dark = 2131230824;

			public const int switch_thumb_normal_material_light = 2131230825;

			public const int tan = 2131231410;

			public const int tan_brown = 2131231512;

			public const int tangelo = 2131231573;

			public const int tangerine = 2131231534;

			public const int tangerine_yellow = 2131231692;

			public const int taupe = 2131231056;

			public const int taupe_gray = 2131231200;

			public const int tawny = 2131231395;

			public const int tea_green = 2131231406;

			public const int tea_rose = 2131231545;

			public const int teal = 2131230865;

			public const int teal_blue = 2131230881;

			public const int teal_green = 2131230951;

			public const int terra_cotta = 2131231456;

			public const int thistle = 2131231422;

			public const int thulian_pink = 2131231440;

			public const int tickle_me_pink = 2131231605;

			public const int tiffany_blue = 2131231175;

			public const int tiger_eye = 2131231447;

			public const int tiger_orange = 2131231371;

			public const int timberwolf = 2131231431;

			public const int titanium_yellow = 2131231521;

			public const int tomato = 2131231653;

			public const int toolbox = 2131231143;

			public const int topaz = 2131231690;

			public const int tractor_red = 2131231610;

			public const int transparent_black_hex_1 = 2131231730;

			public const int transparent_black_hex_10 = 2131231739;

			public const int transparent_black_hex_11 = 2131231740;

			public const int transparent_black_hex_12 = 2131231741;

			public const int transparent_black_hex_13 = 2131231742;

			public const int transparent_black_hex_14 = 2131231743;

			public const int transparent_black_hex_15 = 2131231744;

			public const int transparent_black_hex_2 = 2131231731;

			public const int transparent_black_hex_3 = 2131231732;

			public const int transparent_black_hex_4 = 2131231733;

			public const int transparent_black_hex_5 = 2131231734;

			public const int transparent_black_hex_6 = 2131231735;

			public const int transparent_black_hex_7 = 2131231736;

			public const int transparent_black_hex_8 = 2131231737;

			public const int transparent_black_hex_9 = 2131231738;

			public const int transparent_black_percent_10 = 2131231746;

			public const int transparent_black_percent_15 = 2131231747;

			public const int transparent_black_percent_20 = 2131231748;

			public const int transparent_black_percent_25 = 2131231749;

			public const int transparent_black_percent_30 = 2131231750;

			public const int transparent_black_percent_35 = 2131231751;

			public const int transparent_black_percent_40 = 2131231752;

			public const int transparent_black_percent_45 = 2131231753;

			public const int transparent_black_percent_5 = 2131231745;

			public const int transparent_black_percent_50 = 2131231754;

			public const int transparent_black_percent_55 = 2131231755;

			public const int transparent_black_percent_60 = 2131231756;

			public const int transparent_black_percent_65 = 2131231757;

			public const int transparent_black_percent_70 = 2131231758;

			public const int transparent_black_percent_75 = 2131231759;

			public const int transparent_black_percent_80 = 2131231760;

			public const int transparent_black_percent_85 = 2131231761;

			public const int transparent_black_percent_90 = 2131231762;

			public const int transparent_black_percent_95 = 2131231763;

			public const int transparent_white_hex_1 = 2131231764;

			public const int transparent_white_hex_10 = 2131231773;

			public const int transparent_white_hex_11 = 2131231774;

			public const int transparent_white_hex_12 = 2131231775;

			public const int transparent_white_hex_13 = 2131231776;

			public const int transparent_white_hex_14 = 2131231777;

			public const int transparent_white_hex_15 = 2131231778;

			public const int transparent_white_hex_2 = 2131231765;

			public const int transparent_white_hex_3 = 2131231766;

			public const int transparent_white_hex_4 = 2131231767;

			public const int transparent_white_hex_5 = 2131231768;

			public const int transparent_white_hex_6 = 2131231769;

			public const int transparent_white_hex_7 = 2131231770;

			public const int transparent_white_hex_8 = 2131231771;

			public const int transparent_white_hex_9 = 2131231772;

			public const int transparent_white_percent_10 = 2131231780;

			public const int transparent_white_percent_15 = 2131231781;

			public const int transparent_white_percent_20 = 2131231782;

			public const int transparent_white_percent_25 = 2131231783;

			public const int transparent_white_percent_30 = 2131231784;

			public const int transparent_white_percent_35 = 2131231785;

			public const int transparent_white_percent_40 = 2131231786;

			public const int transparent_white_percent_45 = 2131231787;

			public const int transparent_white_percent_5 = 2131231779;

			public const int transparent_white_percent_50 = 2131231788;

			public const int transparent_white_percent_55 = 2131231789;

			public const int transparent_white_percent_60 = 2131231790;

			public const int transparent_white_percent_65 = 2131231791;

			public const int transparent_white_percent_70 = 2131231792;

			public const int transparent_white_percent_75 = 2131231793;

			public const int transparent_white_percent_80 = 2131231794;

			public const int transparent_white_percent_85 = 2131231795;

			public const int transparent_white_percent_90 = 2131231796;

			public const int transparent_white_percent_95 = 2131231797;

			public const int tron_blue = 2131231161;

			public const int tropical_rain_forest = 2131230955;

			public const int true_blue = 2131230954;

			public const int tufts_blue = 2131231044;

			public const int tulip_pink = 2131231346;

			public const int tumbleweed = 2131231441;

			public const int turkish_rose = 2131231306;

			public const int turquoise = 2131231050;

			public const int turquoise_blue = 2131230967;

			public const int turquoise_green = 2131231254;

			public const int tuscan_red = 2131231112;

			public const int twilight_lavender = 2131231194;

			public const int tyrian_purple = 2131231357;

			public const int ua_blue = 2131230940;

			public const int ua_red = 2131231423;

			public const int ube = 2131231185;

			public const int ucla_blue = 2131230889;

			public const int ucla_gold = 2131231681;

			public const int ufo_green = 2131231034;

			public const int ultra_pink = 2131231658;

			public const int ultramarine = 2131230984;

			public const int ultramarine_blue = 2131231043;

			public const int umber = 2131230896;

			public const int united_nations_blue = 2131231092;

			public const int university_of_california_gold = 2131231313;

			public const int unmellow_yellow = 2131231723;

			public const int up_forest_green = 2131230868;

			public const int up_maroon = 2131231157;

			public const int upsdell_red = 2131231285;

			public const int urobilin = 2131231452;

			public const int utah_crimson = 2131231411;

			public const int valentine_red = 2131231476;

			public const int vampire_gray = 2131230892;

			public const int vanilla = 2131231537;

			public const int vegas_gold = 2131231364;

			public const int velvet_maroon = 2131231163;

			public const int venetian_red = 2131231370;

			public const int venom_green = 2131231136;

			public const int verdigris = 2131231048;

			public const int veronica = 2131231251;

			public const int view_background = 2131230842;

			public const int viola_purple = 2131231165;

			public const int violet = 2131231203;

			public const int violet_blue = 2131231023;

			public const int violet_red = 2131231554;

			public const int viridian = 2131231041;

			public const int vivid_auburn = 2131230922;

			public const int vivid_burgundy = 2131231249;

			public const int vivid_cerise = 2131231425;

			public const int vivid_tangerine = 2131231673;

			public const int vivid_violet = 2131231248;

			public const int warm_black = 2131230860;

			public const int water = 2131231509;

			public const int watermelon_pink = 2131231602;

			public const int wenge = 2131230897;

			public const int wheat = 2131231549;

			public const int white = 2131231729;

			public const int white_smoke = 2131231551;

			public const int wild_blue_yonder = 2131231259;

			public const int wild_strawberry = 2131231647;

			public const int wild_watermelon = 2131231603;

			public const int wine = 2131231134;

			public const int wiseria_purple = 2131231366;

			public const int wisteria = 2131231375;

			public const int wood = 2131231221;

			public const int xanadu = 2131230907;

			public const int yale_blue = 2131230978;

			public const int yellow = 2131231721;

			public const int yellow_green = 2131231081;

			public const int yellow_orange = 2131231680;

			public const int zaffre = 2131230937;

			public const int zinnwaldite_brown = 2131231014;

			public const int zombie_green = 2131231083;
		}
	}
}
#pragma warning restore 1591
