/*
 * Models one seat beside a table on the tile map. It tracks the grid cell the seat occupies and
 * the cell where a customer stands to reach it, and shifts its sprite when someone sits. It also
 * shows a food or tea icon, which Tick hides once a scene-time deadline passes. InitInfo sets
 * tableDir before InitPosInfo reads it, and builds the seatId that SaveData and ResetData use as
 * the dictionary key for customer, status and food state. UpdateStatus sets the layout through
 * updateOrder and, when the seat empties, schedules the food icon to clear.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace GameMap
{
	public class MapSeat : MonoBehaviour 
	{
		/// <summary>
		/// Both customer fields use 0 for no customer; ClearCustomer puts both back to 0, and Click
		/// looks the customer up by customerIndex.
		/// </summary>
		private int customerIndex = 0;
		private int customerId = 0;
		public string foodRes = "";
		public Vector3 foodLocalPos = Vector3.zero;

		public string seatId {get;set;}

		public SeatStatus sta = SeatStatus.EMPTY;
		public GameObject foodIcon;
		public GameObject roleNode;

		private Vector3Int cellPos 	= Vector3Int.zero;
		private Vector3Int standPos 	= Vector3Int.zero;

		public float dfPosX = 0;
		public float dfPosY = 0;
		private int pos 	= 0;
		private int tableDir 	= 0;

		private double scene_time = 0;
		/// <summary>
		/// A value below 1 means nothing is scheduled, and Tick returns early.
		/// </summary>
		private double foodEndTime = 0;

		public int defaultOrder=0;//自带sortingoder


		public bool isEmpty{
			get{
				return this.sta == SeatStatus.EMPTY;
			}
		}

		public void InitInfo(int pos, int tableDir, int tx, int ty, int x, int y, string res, int tableId)
		{
			this.tableDir = tableDir;
			this.InitPosInfo (pos, tx, ty, x, y);
			// For example, table 7 and pos 2 give "seat_7_2". SaveData uses this string as the
			// dictionary key.
			this.seatId = "seat_" + tableId + "_" + pos;
			this.InitSprite(res);
		}

		public void InitPosInfo(int pos, int tx, int ty, int x, int y)
		{
			// The seat cell is the table origin plus the seat offset.
			this.cellPos.x 	= tx+x;
			this.cellPos.y 	= ty+y;

			this.pos		= pos;

			// LEFT tables put the stand cell one step along x; other directions step along y. For
			// example, cell (5,3) on a LEFT table at POS1 gives stand cell (6,3). A pos matching
			// no case leaves standPos as it was.
			if (tableDir == (int)TABLEDIR.LEFT) {
				if (pos == (int)SEATPOS.POS0) {
					this.standPos.x = this.cellPos.x - 1;
					this.standPos.y = this.cellPos.y;
				} else if (pos == (int)SEATPOS.POS1) {
					this.standPos.x = this.cellPos.x + 1;
					this.standPos.y = this.cellPos.y;
				} else if (pos == (int)SEATPOS.POS2) {
					this.standPos.x = this.cellPos.x - 1;
					this.standPos.y = this.cellPos.y;
				}else if (pos == (int)SEATPOS.POS3) {
					this.standPos.x = this.cellPos.x + 1;
					this.standPos.y = this.cellPos.y;
				}
			} else {
				if (pos == (int)SEATPOS.POS0) {
					this.standPos.x = this.cellPos.x;
					this.standPos.y = this.cellPos.y-1;
				} else if (pos == (int)SEATPOS.POS1) {
					this.standPos.x = this.cellPos.x;
					this.standPos.y = this.cellPos.y+1;
				} else if (pos == (int)SEATPOS.POS2) {
					this.standPos.x = this.cellPos.x;
					this.standPos.y = this.cellPos.y-1;
				}else if (pos == (int)SEATPOS.POS3) {
					this.standPos.x = this.cellPos.x;
					this.standPos.y = this.cellPos.y+1;
				}
			}
		}

		public void InitSprite(string res)
		{
			Sprite sp = GameBase.Common.GetTableSeatSpr (res);
			this.GetComponent<SpriteRenderer> ().sprite = sp;
		}

		public void DefaulPos(float x, float y)
		{
			this.dfPosX = x;
			this.dfPosY = y;
		}

		public void ResetPos()
		{
			MapTileManager tileMap = MapMain.GetIntance ().GetTileMap ();
			tileMap.SetGridWalk (cellPos, true);
		}

		public void Tick(double mScene_time)
		{
			scene_time = mScene_time;

			if (foodEndTime < 1) {
				return;
			}

			// Example: the seat empties at scene time 10000, so foodEndTime becomes 12000. The
			// first Tick at 12000 or later hides the icon and clears foodRes, so the food is
			// neither saved nor restored.
			if (mScene_time >= foodEndTime) {
				this.foodIcon.SetActive (false);
				foodEndTime = 0;
				this.foodRes = "";
			}
		}

		public void SetFoodLocalPos(float x, float y, float z)
		{
			foodLocalPos.x = x;
			foodLocalPos.y = y;
			foodLocalPos.z = z;

			this.foodIcon.transform.localPosition 	= foodLocalPos;
			this.foodIcon.SetActive (false);
		}

		public void SetLoclPos(float x, float y, float z)
		{
			this.transform.localPosition = new Vector3 (x, y, z);
			// The role node copies the seat's local position, so the seated character moves with
			// the seat.
			roleNode.transform.localPosition= transform.localPosition;
		}

		//显示食物
		public void ShowFood(string res)
		{
			this.foodRes = res;
			this.foodIcon.GetComponent<SpriteRenderer> ().sprite = GameMgr.TextrueManager.GetUISpr (res);
			this.foodIcon.SetActive (true);
			// Zeroing foodEndTime cancels any pending hide, so the food stays until the seat
			// empties again.
			this.foodEndTime = 0;

			this.foodIcon.transform.localEulerAngles 	= Vector3.zero;

			this.foodIcon.transform.localScale			= new Vector3(0.4f, 0.4f, 1);
			// Food is drawn at 0.4 scale, 0.07 above foodLocalPos; ShowTea uses full scale and a
			// 0.02 lift.
			this.foodIcon.transform.localPosition 		= new Vector3(this.foodLocalPos.x, this.foodLocalPos.y + 0.05f + 0.02f, this.foodLocalPos.z);
		}

		public void ShowTea()
		{
			this.foodIcon.GetComponent<SpriteRenderer> ().sprite = GameMgr.TextrueManager.GetUISpr ("ItemIcon-item_tea");
			this.foodIcon.SetActive (true);
			this.foodEndTime = 0;

			this.foodIcon.transform.localEulerAngles 	= Vector3.zero;
			// This zeroes the world rotation as well as the local one.
			this.foodIcon.transform.eulerAngles 	= Vector3.zero;
			this.foodIcon.transform.localScale			= new Vector3(1, 1, 1);
			this.foodIcon.transform.localPosition 		= new Vector3(this.foodLocalPos.x, this.foodLocalPos.y + 0.02f, this.foodLocalPos.z);
		}

		public void UpdateStatus(SeatStatus sta)
		{
			this.sta = sta;

			// TABLE_POS_UPDATE fires only when the seat becomes EMPTY or PRE_SEAT.
			if (sta == SeatStatus.EMPTY || sta == SeatStatus.PRE_SEAT) {
				EventCenter.Send (EventType.TABLE_POS_UPDATE);
			}

			if (sta == SeatStatus.EMPTY) {
				// The deadline uses the scene_time last stored by Tick, so it is measured from the
				// latest tick.
				foodEndTime = scene_time + 2000;
				this.ClearCustomer ();
			}

			this.updateOrder ();
		}

		public void ClearCustomer()
		{
			this.customerIndex = 0;
			this.customerId = 0;
		}

		public void SetCustomer(int customerIndex, int customerId)
		{
			this.customerIndex = customerIndex;
			this.customerId = customerId;
		}

		public int  GetCustomerIndex()
		{
			return this.customerIndex;
		}
		public int GetCustomerId()
		{
			return this.customerId;
		}

		public bool InCell(Vector3Int pos)
		{
			return pos.x == this.cellPos.x && pos.y ==this.cellPos.y;
		}

		public void Click(int tableId)
		{
			// When the seat is occupied and the customer is found, the click goes to that
			// customer; otherwise the UITable popup opens for tableId.
			if (this.sta != SeatStatus.EMPTY) {
				RoleCustomer customer = MapOptManager.GetIntance ().GetCustomer (this.customerIndex);
				if (customer != null) {
					customer.Click ();
					return;
				}
			}
			GameUI.UIMgr.PopupUI("UITable", tableId);
		}


		public void updateOrder()
		{
			// Seated, the seat moves 0.05 in x and 0.03 in y from its default. For example, a LEFT
			// table at POS1 with default (1,2) goes to (1.05,2.03). Only this branch moves
			// roleNode; other statuses snap the seat back to its default and leave roleNode where
			// it is.
			if (this.sta == SeatStatus.SEAT) {
				if (this.tableDir == (int)TABLEDIR.LEFT) {
					if (pos == (int)SEATPOS.POS0 || pos == (int)SEATPOS.POS2) {
						transform.localPosition = new Vector3 (this.dfPosX - 0.05f, this.dfPosY - 0.03f, 0);
					} else {
						transform.localPosition = new Vector3 (this.dfPosX + 0.05f, this.dfPosY + 0.03f, 0);
					}
				} else {
					if (pos == (int)SEATPOS.POS0 || pos == (int)SEATPOS.POS2) {
						transform.localPosition = new Vector3 (this.dfPosX - 0.05f, this.dfPosY + 0.03f, 0);
					} else {
						transform.localPosition = new Vector3 (this.dfPosX + 0.05f, this.dfPosY - 0.03f, 0);
					}
				}
				roleNode.transform.localPosition = transform.localPosition;
			}
			else {
				transform.localPosition = new Vector3 (this.dfPosX, this.dfPosY, 0);
			}
		}

		public Vector3Int GetCellPos()
		{
			return this.cellPos;
		}
		public Vector3Int GetCellStandPos()
		{
			return this.standPos;
		}

		public Vector3 GetWorldPos()
		{
			return this.transform.position;
		}

		public Vector3 GetWorldStandPos()
		{
			MapTileManager tileMap = MapMain.GetIntance ().GetTileMap ();
			return tileMap.GetGridPos (this.standPos);
		}

		//角色朝向
		public RoleDirect GetRoleDir()
		{
			if(this.tableDir == (int)TABLEDIR.LEFT){
				if (this.pos == (int)SEATPOS.POS0 || this.pos == (int)SEATPOS.POS2) {
					return RoleDirect.TOP_RIGHT;
				} else {
					return RoleDirect.BOTTOM_LEFT;
				}
			} else {
				if (this.pos == (int)SEATPOS.POS0 || this.pos == (int)SEATPOS.POS2) {
					return RoleDirect.BOTTOM_RIGHT;
				} else {
					return RoleDirect.TOP_LEFT;
				}
			}
		}
		public int GetSortingOrder()
		{
			// Orders are fixed per position and mirrored between the two table directions; an
			// unmatched pos falls through to 0.
			if(this.tableDir == (int)TABLEDIR.LEFT){
				switch(this.pos)
				{
				case (int)SEATPOS.POS0:
					return 9;
				case (int)SEATPOS.POS1:
					return 1;
				case (int)SEATPOS.POS2:
					return 10;
				case (int)SEATPOS.POS3:
					return 2;
				}
			}
			else {
				switch(this.pos)
				{
				case (int)SEATPOS.POS0:
					return 2;
				case (int)SEATPOS.POS1:
					return 10;
				case (int)SEATPOS.POS2:
					return 1;
				case (int)SEATPOS.POS3:
					return 9;
				}
			}

			return 0;
		}

		public void Dispose()
		{
			MapTileManager tileMap = MapMain.GetIntance ().GetTileMap ();
			// The cell is made walkable before the object is destroyed.
			tileMap.SetGridWalk (this.cellPos, true);

			Destroy (this.gameObject);
		}

		public void SaveData(Dictionary<string,SeatData> seatData)
		{
			SeatData info 	= new SeatData();
			info.customerIndex 	= this.customerIndex;
			info.customerId 	= this.customerId;

			info.sta		= (int)this.sta;
			info.foodEndTime = this.foodEndTime;
			info.foodRes = foodRes;

			// Dictionary.Add throws if seatId is already present, so each seat can be saved only
			// once per dictionary.
			seatData.Add (this.seatId, info);
		}

		public void ResetData(Dictionary<string,SeatData> seatData)
		{
			// A missing key leaves the seat as it is. Status is set directly rather than through
			// UpdateStatus, so no event fires and updateOrder does not run. Restored food goes
			// through ShowFood, which resets foodEndTime to 0 and overrides the restored deadline.
			if (seatData.ContainsKey (this.seatId)) {
				SeatData info = seatData [this.seatId];
				this.SetCustomer (info.customerIndex, info.customerId);
				this.sta 		= (SeatStatus)info.sta;
				this.foodEndTime = info.foodEndTime;
				this.foodRes = info.foodRes;

				if (foodRes != "") {
					ShowFood (foodRes);
				}
			}
		}
	}
}
