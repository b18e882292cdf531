/*
 * Keeps RunCtrl objects as a stack with the newest last: addNewRunCtrl appends, getLastRunCtrl and
 * removeLast work on the end, and clear empties each controller's loop and info data before
 * removing it.
 */
using System.Collections.Generic;

namespace ProgrammingBlock
{
    public class ListRunCtrl : List<RunCtrl>
    {
        public ListRunCtrl(){ }


        public RunCtrl addNewRunCtrl(BlkUserMng mng, ENRunningMode mode, RunCtrl lastCtrl)
        {
            RunCtrl ctrl = new RunCtrl(mng, mode, lastCtrl);
            Add(ctrl);

            return ctrl;
        }


        public void removeLast()
        {
            // On an empty list this index is -1, so RemoveAt throws.
            this.RemoveAt(Count - 1);
        }


        public RunCtrl getLastRunCtrl()
        {
            if (Count == 0)
            {
                return null;
            }

            return this[Count - 1];
        }


        public RunCtrl getFirstRunCtrl()
        {
            // Unlike getLastRunCtrl there is no empty check, so an empty list throws here.
            return this[0];
        }


        public void clear()
        {
            foreach(RunCtrl ctrl in this)
            {
                ctrl.clearList();
            }

            Clear();
        }

        public void setRunningModeAll(ENRunningMode mode)
        {
            foreach(RunCtrl ctrl in this)
            {
                ctrl.setRunningMode(mode);
            }
        }
    }
}
