public enum ResouresType
{
	None,
	/// <summary>
	/// 眉毛
	/// </summary>
	Eyebrow,
	/// <summary>
	/// 眼影
	/// </summary>
	Eyeshadow,
	/// <summary>
	/// 睫毛
	/// </summary>
	Eyelash,
	/// <summary>
	/// 腮红
	/// </summary>
	Blush,
	/// <summary>
	/// 唇
	/// </summary>
	Mouth,
	/// <summary>
	/// 眼镜
	/// </summary>
	Glasses,
	/// <summary>
	/// 隐形眼镜
	/// </summary>
	Contactlenses,
	/// <summary>
	/// 眼线
	/// </summary>
	Eyeline,
	/// <summary>
	/// 特效唇
	/// </summary>
	SpecialLipMakeup,
	/// <summary>
	/// 美颜粉
	/// </summary>
	Powdery
}
