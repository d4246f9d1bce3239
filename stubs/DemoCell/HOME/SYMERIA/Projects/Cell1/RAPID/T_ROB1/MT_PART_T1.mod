! Demo cell of the simulated controller: program module MT_PART_T1 of task T_ROB1, part of
! project Cell1. Positions of part type 1 (module name = partmod_name + "_" + TypePrefix + type
! code), tuned through the hot-edit groups of MT_CELL.
MODULE MT_PART_T1
    PERS robtarget pApp_T1 := [[600,-200,450],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pPick_T1 := [[600,-200,320],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pDep_T1 := [[600,-200,500],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pLathe_T1 := [[1150,300,620],[0.7071,0,0.7071,0],[0,-1,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];

    PROC rPick_T1()
        MoveJ pApp_T1, v1000, z50, tool0;
        MoveL pPick_T1, v200, fine, tool0;
        MoveL pDep_T1, v500, z10, tool0;
    ENDPROC

    PROC rLoadLathe_T1()
        MT_stActiveStation := "ST1";
        MoveL pLathe_T1, v300, fine, tool0;
        MT_stActiveStation := "";
    ENDPROC
ENDMODULE
