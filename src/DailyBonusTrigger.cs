/*
 * Lets the animator trigger open only while the controller reports today's bonus as claimable.
 */
using Dog.Behaviors;

public class DailyBonusTrigger : SimpleAnimatorTrigger
{
		public DailyBonusController controller;

		protected override bool CanOpen ()
		{
				return controller.CanGetBonus ();
		}
}
