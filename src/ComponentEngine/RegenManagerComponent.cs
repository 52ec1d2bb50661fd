/*
 * Periodically restores the health and energy of living units. Init sets the period in fixed
 * frames, and the phase is fixed at activation, so ticks fall on frames with the same remainder as
 * the activation frame. Each tick walks all scene units and applies either the fight manager's
 * CalcRecovery result or, when that is unset, the unit's raw recovery rate.
 */
namespace ComponentEngine
{
	public class RegenManagerComponent : DomeComponent, DomeInterface, DomeSceneFixedUpdateEvent
	{
        public int frameno;
        public int specFrameno;

        /// <summary>
        /// Defaults to 10 frames when Init is not called.
        /// </summary>
        private int iRegenFrameo = 10;

		public RegenManagerComponent ()
		{
		}

        public void Init(float time)
        {
            // Time is scaled by 10, so 1.5 gives 15 frames. Init must run before Activated for the
            // phase to match the new period.
            iRegenFrameo = (int)(time * 10f);
        }

        public override void Activated()
        {
            base.Activated();

            DomeComponentMeta.RegistryObject(this);

            // With period 10 and activation at frame 23, specFrameno is 3 and ticks fall on 33, 43
            // and so on.
            specFrameno = DomeSceneCore.Instance.iCurrSelfFrameNumber % iRegenFrameo;
        }

        public override void Deactivated()
        {
            base.Deactivated();

            DomeComponentMeta.UnRegistryObject(this);
        }

        public void FixedUpdated(DomeSceneCore scene)
        {
            frameno = scene.iCurrSelfFrameNumber;
            // Frame 0 never ticks.
            if (this.frameno != 0 && this.frameno % iRegenFrameo == specFrameno)
            {
                foreach (DomeComponentManager unit in scene.GetAllUnits())
                {
                    if (!(unit is DomeUnitCore))
                        continue;

                    DomeUnitCore core = (DomeUnitCore)unit;
                    if (core.IsDead)
                        continue;

                    if (unit.CombatPart == null)
                        continue;

                    // Health recovers only while the unit still has some left. The energy step
                    // below has no such check.
                    if (unit.CombatPart.iCurrHp > 0 && unit.CombatPart.fRecoveryHp > 0)
                    {
                        if (DomeSceneCore.fightManager.CalcRecovery != null)
                        {
                            unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, DomeSceneCore.fightManager.CalcRecovery(unit.CombatPart.iMaxHp, unit.CombatPart.fRecoveryHp));
                        }
                        else
                        {
                            unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, unit.CombatPart.fRecoveryHp);
                        }
                    }


                    if (unit.CombatPart.fRecoveryEnergy > 0)
                    {
                        if (DomeSceneCore.fightManager.CalcRecovery != null)
                        {
                            unit.CombatPart.ChangeAttribute(EnumAttrType.iCurEnergy, DomeSceneCore.fightManager.CalcRecovery(unit.CombatPart.iMaxEnergy, unit.CombatPart.fRecoveryEnergy));
                        }
                        else
                        {
                            unit.CombatPart.ChangeAttribute(EnumAttrType.iCurEnergy, unit.CombatPart.fRecoveryEnergy);
                        }
                    }


                }
            }
        }
	}
}
