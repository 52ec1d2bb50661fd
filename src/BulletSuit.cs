/*
 * Pairs one bullet with the emitters that launch it; emiters starts empty.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 子弹组：一种子弹和发射它的发射器。
/// </summary>
[Serializable]
public class BulletSuit {
	public Bullet bullet;
	public List<Emiter> emiters = new List<Emiter>();

	public BulletSuit() {
	}
}
