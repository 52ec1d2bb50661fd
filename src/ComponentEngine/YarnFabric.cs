using System;
using System.Collections.Generic;

namespace ComponentEngine
{
	/// <summary>
	/// Two interval trees keyed by time, one for affairs and one for actions. Only entries marked
	/// active take part in state bits, respect tests and squeezing; inactive ones stay as history.
	/// </summary>
	public class YarnFabric
	{
		public IntervalTree<uint, YarnData> affairs_;
		public IntervalTree<uint, YarnData> actions_;

		public YarnFabric()
		{
			affairs_ = new IntervalTree<uint, YarnData>();
			actions_ = new IntervalTree<uint, YarnData>();
		}

		public uint GetAffairStateBits( uint when )
		{
			return GetYarnStateBits( affairs_, when );
		}

		public uint GetActionStateBits( uint when )
		{
			return GetYarnStateBits( actions_, when );
		}

		public bool DetachAffair( uint low )
		{
			return DetachYarn( affairs_, low );
		}

		public bool DetachAction( uint low )
		{
			return DetachYarn( actions_, low );
		}

		public uint AttachAffair( ref
			List<KeyValuePair<Interval<uint>, YarnData>> squeezed_affairs,
			ref List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions,
			uint now,
			Interval<uint> spec,
			YarnMeta meta,
			AffairBase affair )
		{
			// Test whether we are respected and if we do not respect others, abort
			if ( TestAffairRespects( spec, meta ) )
			{
				// Zero means refused and nothing is added; a success returns the status bits,
				// which the caller can test for kAttachSqueeze.
				return 0;
			}

			bool performed_squeeze = false;
			EYarnAttachStatus status = EYarnAttachStatus.kAttachSuccess;

			// This affair is in the past (partially?).
			if ( spec.Start < now )
			{
				uint new_e = spec.End;

				// Find our collisions behind us (all past affairs).
				IEnumerable<KeyValuePair<Interval<uint>, YarnData>> past_colliding =
					affairs_.GetIntervalsOverlappingWith( new Interval<uint>( 0, spec.End ) );

				if ( past_colliding != null )
				{
					// We don't care what they are; these past affairs are too close to the beginning.
					foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in past_colliding )
					{
						YarnMeta other = collidee.Value.meta;

						if ( collidee.Value.active && ( meta.base_type & other.squeeze_affairs ) != 0 )
						{
							performed_squeeze = true;
							// Clamps the end to the earliest start of a past affair that squeezes
							// this kind, but never before our own start. Example: spec 10..50,
							// squeezer starting at 30 gives end 30; one starting at 5 gives end
							// 10.
							new_e = Math.Max( spec.Start, Math.Min( collidee.Key.Start, new_e ) );
						}
					}
				}

				if ( performed_squeeze )
				{
					status |= EYarnAttachStatus.kAttachSqueeze;
					spec.End = new_e;
				}
			}

			if ( spec.End >= now )
			{
				Interval<uint> now_intvl = new Interval<uint>( now, now );
				List<Interval<uint>> to_delete = new List<Interval<uint>>();

				// Find our colliders right in front of us (present affairs only)
				IEnumerable<KeyValuePair<Interval<uint>, YarnData>> current_colliding =
					affairs_.GetIntervalsOverlappingWith( now_intvl );

				if ( current_colliding != null )
				{
					foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in current_colliding )
					{
						YarnMeta other = collidee.Value.meta;

						if ( collidee.Value.active && ( meta.squeeze_affairs & other.base_type ) != 0 )
						{
							// Removed entries go back to the caller with their original interval;
							// AttachSqueezedAffairs can later re-add them cut off at now.
							squeezed_affairs.Add( collidee );
							to_delete.Add( collidee.Key );
						}
					}

					// Squeeze all of the squeezables.
					foreach ( Interval<uint> it in to_delete )
					{
						// Deletion waits until the query has been fully enumerated, so the tree is
						// not changed while its results are being walked.
						affairs_.Delete( it );
					}

					to_delete.Clear();
				}

				// An affair may also cut short active actions running at now, using its
				// squeeze_actions mask.
				current_colliding = actions_.GetIntervalsOverlappingWith( now_intvl );

				if ( current_colliding != null )
				{
					foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in current_colliding )
					{
						YarnMeta other = collidee.Value.meta;

						if ( collidee.Value.active && ( meta.squeeze_actions & other.base_type ) != 0 )
						{
							squeezed_actions.Add( collidee );
							to_delete.Add( collidee.Key );
						}
					}

					// Squeeze all of the squeezables.
					foreach ( Interval<uint> it in to_delete )
					{
						actions_.Delete( it );
					}

					to_delete.Clear();
				}
			}

			// A trimmed entry, or one that ends before now, is still recorded but stored inactive,
			// so it never counts toward state bits or blocks later entries.
			if ( ( !performed_squeeze && ( spec.End >= now ) ) )
			{
				affairs_.Add( spec.Start, spec.End, new YarnData( meta, affair ) );
			}
			else
			{
				affairs_.Add( spec.Start, spec.End, new YarnData( meta, affair, false ) );
			}

			return ( uint )status;
		}

		public uint AttachAction( ref
			List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions,
			uint now,
			Interval<uint> spec,
			YarnMeta meta,
			ActionBase action )
		{
			// Test whether we are respected and if we do not respect others, abort
			if ( TestActionRespects( spec, meta ) )
			{
				return 0;
			}

			bool performed_squeeze = false;
			EYarnAttachStatus status = EYarnAttachStatus.kAttachSuccess;

			// This action is in the past (partially?).
			if ( spec.Start < now )
			{
				uint new_e = spec.End;

				// Find our collisions behind us (all past affairs).
				IEnumerable<KeyValuePair<Interval<uint>, YarnData>> past_colliding =
					affairs_.GetIntervalsOverlappingWith( new Interval<uint>( 0, spec.End ) );

				if ( past_colliding != null )
				{
					// We don't care what they are; these past affairs are too close to the beginning.
					foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in past_colliding )
					{
						YarnMeta other = collidee.Value.meta;

						// An action is trimmed by affairs as well as by actions that squeeze its
						// kind, but at now it only removes actions.
						if ( collidee.Value.active && ( meta.base_type & other.squeeze_actions ) != 0 )
						{
							performed_squeeze = true;
							new_e = Math.Max( spec.Start, Math.Min( collidee.Key.Start, new_e ) );
						}
					}
				}

				// Find our collisions behind us (all past actions).
				past_colliding = actions_.GetIntervalsOverlappingWith( new Interval<uint>( 0, spec.End ) );

				if ( past_colliding != null )
				{
					// We don't care what they are; these past actions are too close to the beginning.
					foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in past_colliding )
					{
						YarnMeta other = collidee.Value.meta;

						if ( collidee.Value.active && ( meta.base_type & other.squeeze_actions ) != 0 )
						{
							performed_squeeze = true;
							new_e = Math.Max( spec.Start, Math.Min( collidee.Key.Start, new_e ) );
						}
					}
				}

				if ( performed_squeeze )
				{
					status |= EYarnAttachStatus.kAttachSqueeze;
					spec.End = new_e;
				}
			}

			if ( spec.End >= now )
			{
				Interval<uint> now_intvl = new Interval<uint>( now, now );

				List<Interval<uint>> to_delete = new List<Interval<uint>>();

				// Find our colliders right in front of us (present actions only)
				IEnumerable<KeyValuePair<Interval<uint>, YarnData>> current_colliding =
					actions_.GetIntervalsOverlappingWith( now_intvl );

				if ( current_colliding != null )
				{
					foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in current_colliding )
					{
						YarnMeta other = collidee.Value.meta;

						if ( collidee.Value.active && ( meta.squeeze_actions & other.base_type ) != 0 )
						{
							squeezed_actions.Add( collidee );
							to_delete.Add( collidee.Key );
						}
					}
				}

				// Squeeze all of the squeezables.
				foreach ( Interval<uint> it in to_delete )
				{
					actions_.Delete( it );
				}

				to_delete.Clear();
			}

			if ( ( !performed_squeeze && ( spec.End >= now ) ) )
			{
				actions_.Add( spec.Start, spec.End, new YarnData( meta, action ) );
			}
			else
			{
				actions_.Add( spec.Start, spec.End, new YarnData( meta, action, false ) );
			}

			return ( uint )status;
		}

		// Test that the total future (given as interval start -> end) respects meta
		public bool TestAffairRespects( Interval<uint> spec, YarnMeta meta )
		{
			Interval<uint> interval = new Interval<uint>( spec.Start, spec.End );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> colliding =
				affairs_.GetIntervalsOverlappingWith( interval );

			if ( colliding != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in colliding )
				{
					YarnMeta other = collidee.Value.meta;

					// True here means a clash: an active overlapping affair whose kind is in our
					// respect mask, so the caller refuses the new entry.
					if ( collidee.Value.active && ( meta.respect_affairs & other.base_type ) != 0 )
					{
						return true;
					}
				}
			}

			return false;
		}

		// Test that the total future (given as interval start -> end) respects meta
		public bool TestActionRespects( Interval<uint> spec, YarnMeta meta )
		{
			Interval<uint> interval = new Interval<uint>( spec.Start, spec.End );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> colliding =
				affairs_.GetIntervalsOverlappingWith( interval );

			if ( colliding != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in colliding )
				{
					YarnMeta other = collidee.Value.meta;

					if ( collidee.Value.active && ( meta.respect_affairs & other.base_type ) != 0 )
					{
						return true;
					}
				}
			}


			colliding = actions_.GetIntervalsOverlappingWith( interval );

			if ( colliding != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> collidee in colliding )
				{
					YarnMeta other = collidee.Value.meta;

					if ( collidee.Value.active && ( meta.respect_actions & other.base_type ) != 0 )
					{
						return true;
					}
				}
			}

			return false;
		}

		public void AttachSqueezedAffairs( List<KeyValuePair<Interval<uint>, YarnData>> squeezed_affairs, uint now )
		{
			if ( squeezed_affairs == null )
			{
				return;
			}

			foreach ( KeyValuePair<Interval<uint>, YarnData> it in squeezed_affairs )
			{
				YarnData data = it.Value;
				// This changes the shared YarnData object, so the entry handed back earlier sees
				// the change too.
				data.active = false;

				// Re-added inactive over start..now, keeping its record of having run until it was
				// cut.
				affairs_.Add( it.Key.Start, now, it.Value );
			}

			// The list is emptied so the same entries cannot be re-added twice.
			squeezed_affairs.Clear();
		}

		public void AttachSqueezedActions( List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions, uint now )
		{
			if ( squeezed_actions == null )
			{
				return;
			}

			foreach ( KeyValuePair<Interval<uint>, YarnData> it in squeezed_actions )
			{
				YarnData data = it.Value;
				data.active = false;

				actions_.Add( it.Key.Start, now, it.Value );
			}

			squeezed_actions.Clear();
		}

		// When there's some sort of sudden squeezing event we have to narrow down the interval,
		// so we find the interval described by our AffairBase, and just yank it.
		public bool SqueezeAffair( uint low, uint now, AffairBase owner )
		{
			// Searches everything overlapping low onward; the matching entry is found by reference
			// to its owner object, not by its interval.
			Interval<uint> interval = new Interval<uint>( low, uint.MaxValue );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> affairs =
				affairs_.GetIntervalsOverlappingWith( interval );

			// Found at least one
			if ( affairs != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> affair in affairs )
				{
					// Found the one we want
					if ( affair.Value.userdata == owner )
					{
						// Not already squeezed
						if ( affair.Value.active )
						{
							// The tree entry is replaced rather than edited, since its interval
							// changes.
							affairs_.Delete( affair.Key );

							// Shrink the interval
							affairs_.Add( low, Math.Max( low, Math.Min( affair.Key.End, now ) ),
								new YarnData( affair.Value.meta, owner, false ) );

							return true;
						}
						else
						{
							// Stops at the first entry that belongs to this owner, even when it is
							// inactive.
							return false;
						}
					}
				}
			}

			return false;
		}

		// Same as above but operating on actions.
		public bool SqueezeAction( uint low, uint now, ActionBase owner )
		{
			Interval<uint> interval = new Interval<uint>( low, uint.MaxValue );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> actions =
				actions_.GetIntervalsOverlappingWith( interval );

			// Found at least one
			if ( actions != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> action in actions )
				{
					// Found the one we want
					if ( action.Value.userdata == owner )
					{
						// Not already squeezed
						if ( action.Value.active )
						{
							actions_.Delete( action.Key );

							// Shrink the interval
							actions_.Add( low, Math.Max( low, Math.Min( action.Key.End, now ) ),
								new YarnData( action.Value.meta, owner, false ) );

							return true;
						}
						else
						{
							return false;
						}
					}
				}
			}

			return false;
		}

		// When an affair or action is ended, we set it to inactive.
		public bool FinishAffair( uint low, AffairBase owner )
		{
			Interval<uint> interval = new Interval<uint>( low, uint.MaxValue );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> affairs =
				affairs_.GetIntervalsOverlappingWith( interval );

			// Found at least one
			if ( affairs != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> affair in affairs )
				{
					// Found the one we want
					if ( affair.Value.userdata == owner )
					{
						// Not already squeezed
						if ( affair.Value.active )
						{
							// Only the flag changes; the interval stays in the tree.
							affair.Value.active = false;

							return true;
						}
						else
						{
							return false;
						}
					}
				}
			}

			return false;
		}

		// Same as above but with actions.
		public bool FinishAction( uint low, ActionBase owner )
		{
			Interval<uint> interval = new Interval<uint>( low, uint.MaxValue );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> actions =
				actions_.GetIntervalsOverlappingWith( interval );

			// Found at least one
			if ( actions != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> action in actions )
				{
					// Found the one we want
					if ( action.Value.userdata == owner )
					{
						// Not already squeezed
						if ( action.Value.active )
						{
							action.Value.active = false;

							return true;
						}
						else
						{
							return false;
						}
					}
				}
			}

			return false;
		}

		private uint GetYarnStateBits( IntervalTree<uint, YarnData> tree, uint when )
		{
			uint ret = 0;
			Interval<uint> interval = new Interval<uint>( when, when );

			IEnumerable<KeyValuePair<Interval<uint>, YarnData>> us =
				tree.GetIntervalsOverlappingWith( interval );

			if ( us != null )
			{
				foreach ( KeyValuePair<Interval<uint>, YarnData> it in us )
				{
					if ( it.Value.active )
					{
						// Combines the kind bits of every active entry that covers the given time;
						// returns 0 when none does.
						ret |= it.Value.meta.base_type;
					}
				}
			}

			return ret;
		}

		private bool DetachYarn( IntervalTree<uint, YarnData> tree, uint low )
		{
			// Deletes by a zero-width interval at low, so the entry is named by its start time.
			Interval<uint> interval = new Interval<uint>( low, low );

			return tree.Delete( interval );
		}
	}
}
