/*
 * Flags enum whose values overlap: FourDia, 0x103, equals FourAsc (0x101) OR FourDsc (0x102), and
 * each CombXX value contains the Comb bit 0x2000.
 */
using System;

[Flags]
public enum HyperCategory
{
	Normal = 0,
	Four = 0x100,
	FourAsc = 0x101,
	FourDsc = 0x102,
	FourVrt = 0x104,
	FourDia = 0x103,
	FourAscDouble = 0x108,
	FourDscDouble = 0x116,
	FourVrtDouble = 0x132,
	TargetBall = 2,
	Five = 0x200,
	BoomBall = 0x208,
	I = 0x40,
	P = 0x80,
	CombFF = 0x2100,
	CombFT = 0x2102,
	CombFI = 0x2140,
	CombFB = 0x2308,
	CombBB = 0x2208,
	CombBT = 0x220A,
	CombBI = 0x2248,
	CombTT = 0x2002,
	CombTI = 0x2042,
	CombII = 0x2040,
	AllRandom = 0x1000,
	Comb = 0x2000,
	MagicWand = 0x4000
}
