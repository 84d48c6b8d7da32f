/// <summary>
/// Holds one public string field per piece of user-facing text, grouped loosely by menus, game
/// modes, in-game UI, tracks, offers, tournaments, seasons, quests and notifications. The class has
/// no methods, constructors or initializers, so every field stays null until something else assigns
/// it. Several field names, such as notification_title, notification_full_fuel_tank,
/// notification_daily_bonus_is_ready, notification_first_comeback and notification_second_comeback,
/// are the same strings NotificationsManager passes to Localizator.Get. Names are used as they
/// stand, including differing case and spelling between entries such as free and Free, or trace_SF
/// and Track_SF, so each is a separate field.
/// </summary>
public class Translations
{
    public string garage;
    public string castom;
    public string go;
    public string upgrade;
    public string autoshop;
    public string loading;

    public string rent_for_5_races;
    public string rent_for_10_races;
    public string buy;

    //ugrades menu
    public string upgrade_button;
    public string upgrade_motor;
    public string upgrade_suspension;
    public string upgrade_wheels;
    public string upgrade_mass;
    public string upgrade_turbo;
    public string upgrade_accelerate;
    public string upgrade_maxspeed;
    public string upgrade_clutch;


    public string money;
    public string gold;


    public string purchased;
    public string in_rent;
    public string does_not_purchased;

    public string rent_current_of_max;
    public string races_left;

    public string yes;
    public string no;
    public string ok;

    //settings
    public string settings_graphics;
    public string settings_graphics_level;
    public string settings_graphics_level_low;
    public string settings_graphics_level_medium;
    public string settings_graphics_level_high;
    public string settings_music_volume;
    public string settings_sounds_volume;
    public string settings_language;
    public string settings_language_russian;
    public string settings_language_english;


    public string gamemode_drift_menu;
    public string gamemode_time_menu;

    //gamemode info
    public string gamemode_drift;
    public string gamemode_drift_desc;
    public string gamemode_time;
    public string gamemode_time_desc;
    public string gamemode_league;
    public string gamemode_league_desc;
    public string gamemode_bet;
    public string gamemode_bet_desc;
    public string gamemode_bet_time;
    public string gamemode_bet_time_desc;
    public string gamemode_bet_drift;
    public string gamemode_bet_drift_desc;
    public string gamemode_campain;

    //game UI
    public string ingame_combo;
    public string ingame_do_combo;
    public string ingame_drift_canceled;
    public string ingame_laps;
    public string ingame_totalscore_numb;
    public string ingame_km_per_h;
    public string ingame_current_time;
    public string ingame_score;
    public string ingame_max_time;
    public string ingame_time;
    public string ingame_result;

    public string ingame_header_place;
    public string ingame_header_name;
    public string ingame_header_score;

    public string ingame_reward;
    public string ingame_in_garage;
    public string ingame_restart;
    public string ingame_drift_reward;
    public string ingame_time_reward;
    public string ingame_go;
    public string ingame_finish;
    public string ingame_pause;
    public string ingame_continue;

    //Traces names
    public string trace_standart;
    public string trace_reverse;
    public string trace_Stadium;
    public string trace_Docks;
    public string trace_Oceanarium;
    public string trace_Constuction;

    public string purchase_TraceMessage;

    public string tip_1;
    public string tip_2;
    public string level_reward_title;

    public string auto_available;
    public string auto_not_available;

    public string daily_take;
    public string daily_take_2;
    public string daily_watch_video;
    public string daily_pickup;
    public string daily_pickuped;
    public string daily_missed;

    public string daily_day;
    public string daily_forever;
    public string daily_for_5_days;
    public string daily_for_10_days;

    public string leaderboard_double_reward;

    public string adv_reward_time;
    public string adv_reward_silver;
    public string adv_reward_gold;
    public string adv_reward_watch_video;

    public string adv_reward_next;
    public string level_is_required;
    public string car_is_purchased;
    public string rent_current;
    public string motor_level;
    public string wheels_level;
    public string turbo_level;
    public string susponsion_level;
    public string mass_level;


    public string not_enough_money;

    public string close;


    public string leaderboard_mode;
    public string leaderboard_map;

    public string loading_standart;
    public string loading_reverse;

    public string bonus;


    public string discount;
    public string best_offer;

    public string gamemode_commingsoon;


    public string purchase_disable_adv;


    public string upgrade_timer;
    public string upgrade_skip;
    public string upgrade_time_left;

    public string offer_title;
    public string offer_time;
    public string offer_sale;

    public string settings_input;
    public string settings_gyro;
    public string settings_buttons;

    public string settings;
    public string settings_common;
    public string settings_smoke;

    public string first_purchase_bonus;
    public string bet_reward;

    public string bet_choose_value;
    public string bet_reward_value;

    public string bet_win;
    public string bet_defeat;

    public string bet_look_for_new_opponent;
    public string opponent_not_found;

    public string update_is_required;
    public string go_to_googleplay;
    public string ingame_you;
    public string ingame_opponent;

    public string gamemode_bet_time_gold;
    public string gamemode_bet_drift_gold;

    public string congrats_1;
    public string congrats_2;
    public string congrats_3;
    public string congrats_4;
    public string congrats_5;
    public string congrats_6;
    public string congrats_7;
    public string congrats_8;
    public string congrats_9;
    public string congrats_10;
    public string to_next_reward;

    public string track;
    public string bet_upgrade_car;

    public string Disks;
    public string Disk_Colors;
    public string Car_colors;

    public string Languages;

    public string Brief_Next;

    public string Brief_1_1;
    public string Brief_1_2;
    public string Brief_1_3;
    public string Brief_2_1;
    public string Brief_3_1;
    public string Brief_3_2;
    public string Brief_4_1;
    public string Brief_4_2;
    public string Brief_5_1;
    public string Brief_6_1;
    public string Brief_7_1;
    public string Brief_8_1;
    public string Brief_9_1;
    public string Brief_10_1;
    public string Brief_11_1;
    public string Brief_12_1;
    public string Brief_13_1;
    public string Brief_14_1;
    public string Brief_15_1;
    public string Brief_16_1;

    public string RestartMessage_1;
    public string RestartMessage_2;
    public string RestartMessage_3;
    public string RestartMessage_4;
    public string RestartMessage_5;
    public string RestartMessage_6;
    public string RestartMessage_7;
    public string RestartMessage_8;
    public string RestartMessage_9;

    public string CompleteMessage_1;
    public string CompleteMessage_2;
    public string CompleteMessage_3;
    public string CompleteMessage_4;
    public string CompleteMessage_5;
    public string CompleteMessage_6;
    public string CompleteMessage_7;
    public string CompleteMessage_8;
    public string CompleteMessage_9;

    public string Free;

    public string best_results;
    public string best_combo;
    public string best_drift;
    public string best_time;

    public string max_level_upgrade;

    public string offer_popup_title;
    public string offer_popup_button_purchase;
    public string open_bank;
    public string benefit;

    public string internet_is_required;

    public string map_selection_upgrade_tip;
    public string map_selection_fuel_consumption;
    public string map_selection_reward;
    public string map_selection_take_first_place;
    public string map_selection_max_upgrade;
    public string map_selection_track_level;

    public string fuel;
    public string fuel_restore;
    public string fuel_next_fuel_after;
    public string fuel_reduce_waiting;
    public string fuel_restore_full_tank;

    public string upgrade_level_pro;

    public string starter_pack;
    public string advanced_pack;
    public string pro_pack;
    public string special_offer;

    public string settings_graphic_warning;

    public string campain_chapter;

    public string campain_name_chapter_1;
    public string campain_name_chapter_2;
    public string campain_name_chapter_3;
    public string campain_name_chapter_4;
    public string campain_name_chapter_5;

    public string gamemode_training_drift;
    public string gamemode_training_time;

    public string gamemode_single;
    public string gamemode_multiplayer;

    public string unlockCar;
    public string l_briefingQuest;
    public string l_cupsQuest;

    public string campain_mission;
    public string campain_time;
    public string campain_drift;

    public string is_chapter_required;
    public string is_chapter_required_stat;


    public string is_daily_required;
    public string is_daily_required_stat;

    public string fuel_full_tank;
    public string ingame_in_map;

    public string drift_score;
    public string time_score;


    public string free;

    public string social;
    public string google_play;
    public string connect;
    public string disconnect;


    public string leaderboard;
    public string leaderboard_tracks;
    public string leaderboard_modes;

    public string leaderboard_place;
    public string leaderboard_car;
    public string leaderboard_username;
    public string leaderboard_score;

    public string google_play_warning;

    public string days;

    //premium
    public string premium;
    public string prem_desc;

    //rate
    public string rate_funthisgame;
    public string rate_ratethisgame;
    public string rate_rate;


    public string read_external_storage_is_required;
    public string exit;
    public string go_to_settings;

    public string ingame_reward_premium;
    public string get_premium;

    //tracks name
    public string trace_SF;

    public string get_next_level_detail;
    public string new_level;


    public string notification_full_fuel_tank;
    public string notification_daily_bonus_is_ready;
    public string notification_first_comeback;
    public string notification_second_comeback;
    public string notification_title;




    public string chest_classic;
    public string chest_premium;
    public string chest_rewards;
    public string chest_purchase;

    public string car_detail;
    public string collected_details;
    public string details_tip;
    public string tournament_reward;
    public string buy_card;
    public string not_enough_details;
    public string open_chests;
    public string go_to_tournament;

    public string league_1;
    public string league_2;
    public string league_3;
    public string league_4;
    public string league_5;
    public string league_6;
    public string league_7;
    public string league_8;
    public string league_9;
    public string league_10;
    public string league_11;
    public string league_12;
    public string league_13;

    public string hours;

    public string tournament_leaderboard_reward_tip;
    public string season_rewards;
    public string season_end_timer;

    public string tournament;
    public string choose_card;
    public string it_is_your_chose;
    public string open_more;



    //seasons
    public string season_number;
    public string season_name;
    public string season_parthnership;
    public string season_best_players;


    //daily quests
    public string season_daily_quests;
    public string season_update_after;

    //quest struct
    public string quest_goal;
    public string season_quest_count_to_goal;
    public string season_quest_next_trigger;
    public string season_quest_goal;


    public string refresh_quests;
    public string garage_cases; //cases
    public string rank;
    public string login_is_required;

    //weekend offers
    public string weekend_offer_description;

    //first purchase
    public string purchase_bonus;


    public string winter_pack;

    //track names
    public string trace_Serpantine;
    public string Track_SF;

    //settings
    public string copy;
    public string your_id;

    public string no_ads;
}
