// модальное окно, которое надо снова открыть по возвращении на локации
public class RestoreModal
{
	public bool exists;

	private ModalName _value;
	public ModalName value
	{
		get { return _value; }
		set
		{
			_value = value;
			exists = true;
		}
	}
}
