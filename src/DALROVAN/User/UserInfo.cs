/*
 * Builds a user record from a game player message by parsing its id string to an int and copying
 * its chips; the nickname is a fixed placeholder. isLocalPlayer compares the id with the current
 * account's.
 */
using UnityEngine;
using System;

namespace DALROVAN.User{
    public class UserInfo
    {
        public UserInfo (mj.Player info)
        {
            this.userId = System.Convert.ToInt32(info.userId);
            this.nickName = "local player(not login)";
            this.chips = info.chips;
        }
        
        public int userId { get; private set; }
        public string nickName { get; private set; }
        public long chips { get; private set; }
        public bool isLocalPlayer { 
            get {
                return this.userId == Account.current.userInfo.userId;
            } 
        } 
        public object data { get; set; }
    }

}
