namespace WpfScreenCapture
{
	/// <summary>
	/// 截图类型
	/// </summary>
	public enum EN_ImgCutType
	{
		静态 = 0, 
		动态 = 1
	}
}
