/*
 * Stage event that asks the stage for a hint, attaches effects, notifies listeners and removes
 * itself; while an item is in use it removes itself at once.
 */
using System.Collections.Generic;
using Quametor;
using Momo;

namespace Skills
{
    public class Hint : Stage.IEvent
    {
		private List<BaseHold> hint = new List<BaseHold>();

        public Hint()
        {

        }

        public void Process(Stage s)
		{
			if(s.isUsingItem)
			{
				s.Remove(this);
				return;
			}

			if( s.FindHint( ref hint ) && !CSharpExtension.IsNullOrEmpty( hint ) )
			{
				BaseHold reference = hint[hint.Count - 2];
				BaseHold last = hint[hint.Count - 1];

				// The final two entries get no effect of their own.
				for( int i = 0, iMax = hint.Count - 2; i < iMax; i++ )
				{
					s.AttachHintEffect( hint[i], ( hint[i] == last ) ? reference : null );
				}

                NotiCenter.Instance.Notify( NotiCenter.eNotification.OnHint );
			}

			s.Remove(this);
		}
	}
}
