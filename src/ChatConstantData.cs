/*
 * Builds the quick-chat phrase list once, looking up each phrase's text through LanguageHelper
 * with an empty second argument. The list keeps the order of the Add calls, so inserting or
 * removing an entry shifts the position of every later phrase, and any code that picks a phrase by
 * position depends on that order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatConstantData : MonoBehaviour
{
		public static List<string> listContentChat;

        /// <summary>
        /// A static constructor runs once, just before the class is first used, so each text is
        /// fetched at that moment and the list is not rebuilt afterwards.
        /// </summary>
        static ChatConstantData() {

                List<string> chatList = new List<string> ();
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_BEAUTIFUL_CARDS, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_BAD_CARDS, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_THANK_YOU, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_WELL_PLAY, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_CONGRATULATION, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_LOL, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_SO_LUCK, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_AWFUL, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_SORRY, string.Empty));

                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_UNLUCKY, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_IWIN, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_WISH_YOU_A_FUN_GAME, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_SO_COOL, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_HAVE_FUN, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_HI_EVERYONE, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_HURRY_UP, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_UNLUCKY_DAY, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_WAIT_FOR_THE_NEXT_GAME, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_INCREDIBLE_SKILL, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_CALM_DOWN, string.Empty));
                chatList.Add (LanguageHelper.GetText (LanguageHelper.CHAT_PLEASE_CONTINUE_PLAYING, string.Empty));
                // The field is assigned only after every phrase is added, so readers never see a
                // partly filled list.
                listContentChat = chatList;
        }
}
