/// <summary>One upgrade level of a motorcycle: its health, shop values and driving forces.</summary>
public class MotorcycleAttributeTemplate : TemplateTable<MotorcycleAttributeTemplate>
{
	/// <summary>
	/// These rows are reached through MotorcycleTemplate.attributeList, which keeps them in the
	/// order its column lists their keys.
	/// </summary>
	public int maxHP;
	/// <summary>
	/// Float columns use the invariant culture, so a decimal comma such as "0,8" does not parse and
	/// the field is 0.
	/// </summary>
	public float refValue;
	/// <summary>
	/// An int column holding "100.0" fails int.TryParse and gives 0.
	/// </summary>
	public int upgradeCoinCost;
	public float feverDuration;
	/// <summary>
	/// Columns 5 to 17 follow in this exact order, so removing one shifts every later value into
	/// the wrong field.
	/// </summary>
	public float mcf_max_rpm;
	public float mcf_idle_drive_rpm;
	public float mcf_max_motorTorque;
	public float mcf_max_brakeTorque;
	public float mcf_max_yaw_angle;
	public float mcf_yaw_sensitivity;
	public float mcf_horizontal_sensitivity;
	public float mcf_jump_sprintForce;
	public float mcf_accelerate_sprintForce;
	public float mcf_accelerate_max_rpm;
	public float mcf_accelerate_max_motorTorque;
	public float mcf_accelerate_duration;
	public float mcf_bullet_time_velocity;

	protected override void Serialize(string[] values)
	{
		maxHP = Int(values[1]);
		refValue = Float(values[2]);
		upgradeCoinCost = Int(values[3]);
		feverDuration = Float(values[4]);
		mcf_max_rpm = Float(values[5]);
		mcf_idle_drive_rpm = Float(values[6]);
		mcf_max_motorTorque = Float(values[7]);
		mcf_max_brakeTorque = Float(values[8]);
		mcf_max_yaw_angle = Float(values[9]);
		mcf_yaw_sensitivity = Float(values[10]);
		mcf_horizontal_sensitivity = Float(values[11]);
		mcf_jump_sprintForce = Float(values[12]);
		mcf_accelerate_sprintForce = Float(values[13]);
		mcf_accelerate_max_rpm = Float(values[14]);
		mcf_accelerate_max_motorTorque = Float(values[15]);
		mcf_accelerate_duration = Float(values[16]);
		mcf_bullet_time_velocity = Float(values[17]);
	}
}
