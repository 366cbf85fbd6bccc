/*
 * Pairs a seat number with a readiness flag and user info. It reuses the logged-in account's
 * UserInfo when the player's id string matches that account's id, and builds a new UserInfo
 * otherwise.
 */
using System;

namespace DALROVAN.User
{
    public class SeatInfo 
    {
		bool _isReady;
        public SeatInfo (mj.Player info, int nSeat, Func<int,int> translator)
        {
            this.seat = nSeat;
            if(info.userId == Account.current.userInfo.userId.ToString() ) {
                this.userInfo = Account.current.userInfo;
            } else {
                this.userInfo = new UserInfo(info);
            }
        }
        
        public int seat { get; private set; }
        public UserInfo userInfo { get; private set; }
		
		public bool isReady{
			get{
				return _isReady;
			}
		
			set{
				_isReady = value;
			}
		}
    }
}
