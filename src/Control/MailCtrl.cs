/*
 * Registers a mail controller whose setup, load, save and clear steps are all empty, so it holds
 * no state.
 */
using GameBase;
using GameMgr;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using LitJson;

namespace Control
{
    public class MailCtrl : ControlBase<MailCtrl> {
        public override void InitControl () {
            
        }

        public override void InitFuncRecordData () {

        }

        public override void SaveFuncRecordData () {

        }

        public override void ClearFuncRecordData () {


        }
    }
}
